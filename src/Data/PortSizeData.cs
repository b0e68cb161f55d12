/*
 * Global data for each port size, holding an XP value; init loads it into two static lookups, one
 * by prefab name and one by PortSizes value.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core;
using UnityEngine;

namespace JALNERO.Data
{
    [Serializable]
    public class PortSizeData : GameDataGlobal
    {
        public int xpValue;
        public PortSizes enumName;


        #region Global Database Functions
        public static void init()
        {
            List<PortSizeData> allData = (List<PortSizeData>)loadAll<PortSizeData>();

            for (int i = 0; i < allData.Count; i++)
            {
                list.Add(allData[i].prefabName, allData[i]);
                // This Add also throws if two entries share an enumName, even when their prefab
                // names differ.
                listByEnum.Add(allData[i].enumName, allData[i]);
            }

            // A missing size only logs an error: with four PortSizes names and three entries, init
            // still returns, and getFromEnum later throws for the absent size.
            if (listByEnum.Count != Enum.GetNames(typeof(PortSizes)).Length)
            {
                Debug.LogError("Not all PortSize types are defined");
            }
        }

        public static PortSizeData getFromEnum(PortSizes wc)
        {
            return listByEnum[wc];
        }
        
        #endregion
        
        
        //Global Database
        public static Dictionary<String, PortSizeData> list = new Dictionary<string, PortSizeData>();

        //Secondary for speed
        public static Dictionary<PortSizes, PortSizeData> listByEnum = new Dictionary<PortSizes, PortSizeData>();
    }
}
