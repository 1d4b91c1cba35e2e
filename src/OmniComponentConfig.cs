/*
 * Loads a component's TOML file into a dictionary of tables, copies the known keys of its main
 * table into read-only properties, and writes the dictionary back on request. The constructor
 * reads the file and fills the properties. SetConfigKeyValue changes one main-table key and
 * refreshes the properties. Save clears a read-only flag and overwrites the same file. When the
 * file is absent at construction, nothing is loaded and every property keeps its default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Nett;

namespace OmniConfigCs
{
    public class OmniComponentConfig
    {
        private string _componentConfigFile = null;
        /// <summary>
        /// Holds the whole parsed file, not just the main table, so Save writes every table back;
        /// it stays null when the file did not exist at construction.
        /// </summary>
        private Dictionary<string, dynamic> tomlDict = null;

        private static readonly string _mainHeader = "main";
        private string _installPath = null;
        public string InstallPath { get => _installPath; }

        private string _parentProductName = null;
        public string ParentProductName { get => _parentProductName; }

        private string _productName = null;
        public string ProductName { get => _productName; }

        private string _version = null;
        public string Version { get => _version; }

        private string _exeName = null;
        public string ExeName { get => _exeName; }

        private string _exeArgs = null;
        public string ExeArgs { get => _exeArgs; }

        private bool _autoLaunch = false;
        public bool AutoLaunch { get => _autoLaunch; }

        private bool _useLauncher = false;
        public bool UseLauncher { get => _useLauncher; }
        
        private OmniFileAttributes omniFileAttributes = new OmniFileAttributes();

        public OmniComponentConfig(string ComponentConfigFile)
        {
            _componentConfigFile = ComponentConfigFile;
            if (File.Exists(ComponentConfigFile))
            {
                TomlTable tomlTable = Toml.ReadFile(_componentConfigFile);
                tomlDict = tomlTable.ToDictionary();
                SetupConfig();
            }
        }

        private void SetupConfig()
        {
            try
            {
                // A missing main table, or a value whose type can't be assigned to its field,
                // throws into the empty catch, leaving that field and every field after it at
                // their earlier values.
                Dictionary<string, dynamic> mainTable = tomlDict[_mainHeader];
                if (mainTable.ContainsKey("instdir"))
                   { _installPath = mainTable["instdir"]; }
                if (mainTable.ContainsKey("parent_product_name"))
                   { _parentProductName = mainTable["parent_product_name"];  }
                if (mainTable.ContainsKey("product_name"))
                   { _productName = mainTable["product_name"];  }
                if (mainTable.ContainsKey("version"))
                   { _version = mainTable["version"];  }
                if (mainTable.ContainsKey("exe_name"))
                   { _exeName = mainTable["exe_name"];  }
                if (mainTable.ContainsKey("exe_cmdline"))
                   { _exeArgs = mainTable["exe_cmdline"];  }
                if (mainTable.ContainsKey("auto_launch"))
                   { _autoLaunch = mainTable["auto_launch"];  }
                if (mainTable.ContainsKey("use_launcher"))
                   { _useLauncher = mainTable["use_launcher"];  }

            }
            catch { }
        }

        /// <summary>
        /// Works on the tables read at construction. Remove comes before Add because Dictionary.Add
        /// throws on an existing key, and SetupConfig then re-reads the main table so the
        /// properties match the new value before any Save.
        /// </summary>
        public void SetConfigKeyValue(string Key, dynamic Value)
        {
            Dictionary<string, dynamic> mainTable = tomlDict[_mainHeader];
            tomlDict.Remove(_mainHeader);
            if (mainTable.ContainsKey(Key))
                mainTable.Remove(Key);
            mainTable.Add(Key, Value);
            tomlDict.Add(_mainHeader, mainTable);
            SetupConfig();
        }

        public void Save()
        {
            omniFileAttributes.RemoveReadOnlyAttributes(_componentConfigFile);
            Toml.WriteFile(tomlDict, _componentConfigFile);
        }
       

    }
}
