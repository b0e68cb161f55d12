// Stand-in for the Unity Localization package's UnityEngine.Localization.Tables (StringTable, StringTableEntry) (not the package's code).
// No table holds any entry: every lookup answers null, as the package does for a missing entry.
namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string LocalizedValue { get; }

        internal StringTableEntry(string localizedValue) { LocalizedValue = localizedValue; }
    }

    public class StringTable : ScriptableObject
    {
        public StringTableEntry GetEntry(string key) { return null; }
    }
}
