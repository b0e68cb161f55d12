/*
 * Global data for a location effect: its strategic effect, how often it is generated, the stations
 * it needs and a background colour. init loads every entry from json files into the static list,
 * keyed by prefab name.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Data
{
    public class LocationEffect : GameDataGlobal
    {
        //Effect applied to the player
        public StrategicEffect strategicEffect = new StrategicEffect();

        public static String extension = "json";

        [LocalizedTextField]
        public String description = "";

        //Frequency of location generation
        public float frequency = 0.1f;

        public List<String> requiredStations = new List<string>();

        public Color bgColor;

        #region Global Database Functions
        public static void init()
        {
            List<LocationEffect> allData = (List<LocationEffect>)loadAll<LocationEffect>(null, extension);

            for (int i = 0; i < allData.Count; i++)
            {
                // Dictionary.Add throws on a repeated prefabName, so prefab names must be unique
                // and init can only fill list once.
                list.Add(allData[i].prefabName, allData[i]);
            }
        }

        public static Dictionary<String, LocationEffect> list = new Dictionary<string, LocationEffect>();

        #endregion
        
    }
}
