/*
 * Reads or writes a single header/key value in any TOML file, loading the file afresh on each call
 * and keeping no state between calls.
 */
using System.Collections.Generic;
using System.IO;
using Nett;

namespace OmniConfigCs
{
    public class OmniTomlConfig
    {
        private OmniFileAttributes omniFileAttributes = new OmniFileAttributes();

        /// <summary>
        /// An unreadable or unparsable file, a missing header and a missing key all return null,
        /// since LoadToml turns any read failure into null.
        /// </summary>
        public dynamic GetTomlKeyValue(string TomlFile, string Header, string Key)
        {
            Dictionary<string, dynamic> tomlDict = LoadToml(TomlFile);
            if (tomlDict != null && tomlDict.ContainsKey(Header))
            {
                Dictionary<string, dynamic> headerDict = tomlDict[Header];
                if (headerDict.ContainsKey(Key))
                {
                    return headerDict[Key];
                }
            }

            return null;
        }

        public void SetTomlKeyValue(string TomlFile, string Header, string Key, dynamic Value)
        {
            // A missing file starts from an empty dictionary, so the first set creates a file
            // holding just this one table and key.
            Dictionary<string, dynamic> tomlDict = new Dictionary<string, dynamic>();
            if (File.Exists(TomlFile))
            {
                // A file that exists but fails to parse throws here with the parser's error, and
                // is left unwritten.
                tomlDict = Toml.ReadFile(TomlFile).ToDictionary();
            }

            Dictionary<string, dynamic> headerDict = new Dictionary<string, dynamic>();
            if (tomlDict.ContainsKey(Header))
            {
                headerDict = tomlDict[Header];
                tomlDict.Remove(Header);
            }

            if (headerDict.ContainsKey(Key))
            {
                headerDict.Remove(Key);
            }

            headerDict.Add(Key, Value);
            tomlDict.Add(Header, headerDict);
            // A bare file name such as settings.toml has an empty directory name, so nothing is
            // created and the file goes in the current directory.
            string directory = Path.GetDirectoryName(TomlFile);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // The file's other tables are written back as they were read, with this header
            // replaced by its updated table.
            omniFileAttributes.RemoveReadOnlyAttributes(TomlFile);
            Toml.WriteFile(tomlDict, TomlFile);
        }


        private Dictionary<string, dynamic> LoadToml(string TomlFile)
        {
            try
            {
                TomlTable tomlTable = Toml.ReadFile(TomlFile);
                return tomlTable.ToDictionary();
                
            }
            catch
            {
                return null;
            }
        }
        
    }
}
