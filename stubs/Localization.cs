// Stand-in for Unity's Localization package: a string table entry, looked up in the string tables
// that the host loaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        private static readonly Dictionary<string, Dictionary<string, string>> s_dictLoadedTables = new Dictionary<string, Dictionary<string, string>>();

        public string TableReference { get; set; }
        public string TableEntryReference { get; set; }

        public LocalizedString(string _strTable, string _strEntry)
        {
            TableReference = _strTable;
            TableEntryReference = _strEntry;
        }

        public static void LoadStringTable(string _strTable, Dictionary<string, string> _dictEntries) => s_dictLoadedTables[_strTable] = _dictEntries;

        public string GetLocalizedString()
        {
            if (s_dictLoadedTables.TryGetValue(TableReference, out var dictTable) && dictTable.TryGetValue(TableEntryReference, out string strText))
            {
                return strText;
            }
            return $"No translation found for '{TableEntryReference}' in {TableReference}";
        }
    }
}
