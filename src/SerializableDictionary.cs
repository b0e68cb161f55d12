/*
 * Lets Unity serialize a Dictionary by copying its pairs into two parallel lists before saving and
 * rebuilding the dictionary from them after loading.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (var kvp in this)
        {
            keys.Add(kvp.Key);
            values.Add(kvp.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        // The dictionary is cleared first so it matches the lists exactly; a repeated key in the
        // lists makes Add throw.
        this.Clear();
        if (keys.Count != values.Count){
            throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
        }
        for (var i = 0; i < keys.Count; i++){
            this.Add(keys[i], values[i]);
        }
    }
}
