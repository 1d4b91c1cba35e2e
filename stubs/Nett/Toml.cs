// Stand-in for Nett, the TOML package that src/ uses and that the NuGet registry here does not serve.
// It holds only the members that src/ calls; parsing and writing hand on to Tomlyn, and this file
// only turns Tomlyn's tables into dictionaries and back.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TomlynModel = Tomlyn.Model;

namespace Nett
{
    public static class Toml
    {
        /// <summary>Throws when the file is missing or is not valid TOML.</summary>
        public static TomlTable ReadFile(string path)
        {
            return new TomlTable(Tomlyn.Toml.ToModel(File.ReadAllText(path), path));
        }

        public static void WriteFile(Dictionary<string, object> table, string path)
        {
            File.WriteAllText(path, Tomlyn.Toml.FromModel(ToModel(table)));
        }

        private static TomlynModel.TomlTable ToModel(Dictionary<string, object> dictionary)
        {
            var table = new TomlynModel.TomlTable();
            foreach (var pair in dictionary)
            {
                table[pair.Key] = pair.Value is Dictionary<string, object> child ? ToModel(child) : pair.Value;
            }

            return table;
        }
    }

    public class TomlTable
    {
        private readonly TomlynModel.TomlTable _table;

        internal TomlTable(TomlynModel.TomlTable table)
        {
            _table = table;
        }

        /// <summary>
        /// Every table, nested ones too, becomes a Dictionary; other values (arrays, arrays of
        /// tables, dates) stay as Tomlyn gives them, so that WriteFile writes them back unchanged.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            return ToDictionary(_table);
        }

        private static Dictionary<string, object> ToDictionary(TomlynModel.TomlTable table)
        {
            return table.ToDictionary(pair => pair.Key,
                pair => pair.Value is TomlynModel.TomlTable child ? ToDictionary(child) : pair.Value);
        }
    }
}
