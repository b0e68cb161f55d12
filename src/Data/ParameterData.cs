/*
 * Ordered list of string key and value parameters, with lookup, update-or-append, an emptiness
 * check and a deep copy. Every lookup is a linear scan that stops at the first matching key, so if
 * a key appears twice the later entries are never read or changed.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    [JSONOutputSkip("displayName", "tradeCost")]
    public class ParameterData : GameData
    {
        public List<KVPData> parameters = new List<KVPData>();


        public string getValue(String name)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].key == name)
                {
                    return parameters[i].value;
                }
            }

            // Null means either a missing key or a stored null value; IsNullOrEmpty does not tell
            // these apart either.
            return null;
        }

        /// <summary>
        /// Only the parameters are copied, each as a new KVPData; inherited fields stay at their
        /// defaults.
        /// </summary>
        public ParameterData clone()
        {
            ParameterData pd = new ParameterData();

            for (int i = 0; i < parameters.Count; i++)
            {
                pd.parameters.Add(parameters[i].clone());
            }

            return pd;
        }
        
        public void setValue(String name, String newValue)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].key == name)
                {
                    parameters[i].value = newValue;
                    return;
                }
            }
            
            //Reaching this point means we dont have this paramter
            parameters.Add(new KVPData{key = name, value = newValue});
        }

        public bool IsNullOrEmpty(string name)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].key == name)
                {
                    return String.IsNullOrEmpty(parameters[i].value);
                }
            }

            return true;
        }
    }
}
