// Stand-in for the Unity Localization package's UnityEngine.Localization.Tables (StringTable, StringTableEntry) (not the package's code).
// A table holds the entries read for it (LocalizedStringTable.GetTable); a key it does not hold answers null, as the package does.
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string LocalizedValue { get; }

        internal StringTableEntry(string localizedValue) { LocalizedValue = localizedValue; }
    }

    public class StringTable : ScriptableObject
    {
        internal Dictionary<string, string> entries = new Dictionary<string, string>();

        public StringTableEntry GetEntry(string key)
        {
            string value;
            return entries.TryGetValue(key, out value) ? new StringTableEntry(value) : null;
        }
    }
}
