/*
 * Loads every space definition with the "space" extension into the static list, keyed by prefab
 * name; each definition names a skybox and lists lights with a position, an RGB colour and an
 * intensity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Data
{
    public class SpaceData : GameDataGlobal
    {
        public string skybox;
        
        public List<SpaceLight> spaceLights = new List<SpaceLight>();
        public new static string extension = "space";
        
        public static new Dictionary<string, SpaceData> list = new Dictionary<string, SpaceData>();

        /// <summary>
        /// Dictionary.Add throws on a repeated prefab name, so init must run only once.
        /// </summary>
        public static void init()
        {
            SpaceData[] dataList = GameData.loadAll<SpaceData>(null, extension).ToArray();
            foreach (SpaceData item in dataList)
            {
                list.Add(item.prefabName, item);
            }
        }

        public class SpaceLight : GameData
        {
            public float x;
            public float y;
            public float z;
            public float r;
            public float g;
            public float b;
            public float intensity;
        }
    }
}
