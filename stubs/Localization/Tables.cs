// Stand-in for Unity's Localization string tables (UnityEngine.Localization.Tables), read from the project's CSV data files:
// a plain replacement for this project's tests, not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Localization.Tables
{
    /// <summary>
    /// Holds only a collection name; Unity's TableReference can also name a table by its Guid.
    /// </summary>
    [Serializable]
    public struct TableReference
    {
        public string TableCollectionName { get; set; }
        public static implicit operator TableReference(string name) => new TableReference { TableCollectionName = name };
        public override string ToString() => TableCollectionName;
    }

    /// <summary>
    /// Holds only a key string; Unity's TableEntryReference can also refer to an entry by its
    /// numeric key id.
    /// </summary>
    [Serializable]
    public struct TableEntryReference
    {
        public string Key { get; set; }
        public static implicit operator TableEntryReference(string key) => new TableEntryReference { Key = key };
        public override string ToString() => Key;
    }

    public class StringTableEntry
    {
        public string Key { get; }
        public string LocalizedValue { get; }
        internal StringTableEntry(string key, string value) { Key = key; LocalizedValue = value; }
        /// <summary>
        /// Gives the stored text as it is; Unity's entry applies Smart Format when the entry is
        /// marked smart.
        /// </summary>
        public string GetLocalizedString() => LocalizedValue;
    }

    public class StringTable
    {
        /// <summary>
        /// A plain list here, while Unity's StringTable is a dictionary keyed by each entry's key
        /// id.
        /// </summary>
        public List<StringTableEntry> Values { get; } = new List<StringTableEntry>();
    }

    // One CSV file a table (<Table>.csv, header `key,<locale code>...`), found next to the program or up the folder tree.
    internal static class StringTableData
    {
        static readonly Dictionary<string, List<string[]>> cache = new Dictionary<string, List<string[]>>();
        static string folder;

        static string Folder => folder ??= FindFolder();

        static string FindFolder()
        {
            string direct = Path.Combine(AppContext.BaseDirectory, "Localization");
            if (Directory.Exists(direct)) return direct;
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "Localization");
                    if (Directory.Exists(p) && Directory.GetFiles(p, "*.csv").Length > 0) return p;
                }
            return direct;
        }

        internal static void Set(string table, string csv) => cache[table] = ParseCsv(csv);

        static List<string[]> Rows(string table)
        {
            if (string.IsNullOrEmpty(table)) return null;
            if (!cache.TryGetValue(table, out var rows))
            {
                string path = Path.Combine(Folder, table + ".csv");
                cache[table] = rows = File.Exists(path) ? ParseCsv(File.ReadAllText(path)) : null;
            }
            return rows;
        }

        static IEnumerable<(string key, string value)> Entries(List<string[]> rows, Locale locale)
        {
            int col = Array.IndexOf(rows[0], locale?.Identifier.Code);
            for (int i = 1; i < rows.Count; i++)
                if (rows[i][0].Length > 0) yield return (rows[i][0], col > 0 && col < rows[i].Length ? rows[i][col] : "");
        }

        internal static string Lookup(string table, string key, Locale locale)
        {
            var rows = Rows(table);
            if (rows != null)
                foreach (var e in Entries(rows, locale))
                    if (e.key == key) return e.value;
            return $"No translation found for '{key}' in {table}";
        }

        internal static StringTable Table(string table, Locale locale)
        {
            var rows = Rows(table);
            if (rows == null) return null;
            var t = new StringTable();
            foreach (var e in Entries(rows, locale)) t.Values.Add(new StringTableEntry(e.key, e.value));
            return t;
        }

        // RFC 4180: quoted cells may hold commas, doubled quotes and line breaks.
        static List<string[]> ParseCsv(string text)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') cell.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row.ToArray()); row.Clear();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
            return rows;
        }
    }

    // Host call: a table given as CSV text, in place of its file.
    public static class StringTableHost
    {
        public static void Set(string table, string csv) => StringTableData.Set(table, csv);
    }
}
