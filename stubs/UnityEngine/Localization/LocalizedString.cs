// Stand-in for the Unity Localization package's LocalizedString, LocalizedStringTable and TableReference (not the package's code).
// A string table is read from StreamingAssets/Locale/<table name>.json, a JSON object of key -> string; a table with no
// file holds no entry. A LocalizedString answers its table's entry, or, where the entry is missing, as the package does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    [Serializable]
    public class TableReference
    {
        public string TableCollectionName { get; private set; }

        public TableReference(string tableCollectionName) { TableCollectionName = tableCollectionName; }

        public static implicit operator TableReference(string tableCollectionName)
        {
            return tableCollectionName == null ? null : new TableReference(tableCollectionName);
        }

        public override string ToString() { return TableCollectionName; }
    }

    [Serializable]
    public class LocalizedStringTable
    {
        public TableReference TableReference { get; set; }

        // Each table's file is read once, on its first lookup.
        static readonly Dictionary<string, Dictionary<string, string>> read = new Dictionary<string, Dictionary<string, string>>();

        public LocalizedStringTable(TableReference tableReference) { TableReference = tableReference; }

        public StringTable GetTable()
        {
            StringTable table = new StringTable();
            table.name = TableReference == null ? "" : TableReference.TableCollectionName;
            string path = Path.Combine(Application.streamingAssetsPath, "Locale", table.name + ".json");
            if (table.name != "")
            {
                Dictionary<string, string> entries;
                if (!read.TryGetValue(path, out entries))
                    read[path] = entries = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                table.entries = entries;
            }
            return table;
        }
    }

    [Serializable]
    public class LocalizedString
    {
        private readonly string table;
        private readonly string entry;

        public LocalizedString() { }

        public LocalizedString(string tableReference, string entryReference)
        {
            table = tableReference;
            entry = entryReference;
        }

        public bool IsEmpty { get { return string.IsNullOrEmpty(table) && string.IsNullOrEmpty(entry); } }

        public string GetLocalizedString()
        {
            Tables.StringTableEntry found = entry == null ? null : new LocalizedStringTable(table).GetTable().GetEntry(entry);
            if (found != null) return found.LocalizedValue;
            return "No translation found for '" + entry + "' in " + table;
        }
    }
}
