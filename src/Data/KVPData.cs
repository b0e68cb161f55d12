/*
 * String key and value pair that ParameterData stores and copies through clone.
 */
using System;
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Data
{
    [JSONOutputSkip("displayName", "tradeCost")]
    public class KVPData : GameData
    {
        //Key value pair for globals
        public String key = "";
        
        //Value of object
        public String value = "";

        internal KVPData clone()
        {
            // String.Clone hands back the same immutable string, so only the KVPData object itself
            // is new.
            return new KVPData{key = (string)key.Clone(), value = (string)value.Clone() };
        }
    }
}
