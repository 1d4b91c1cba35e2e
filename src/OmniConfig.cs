/*
 * Works out the per-user config, data, cache, library and log directories and holds the contents
 * of the omniverse.toml file in the config directory. Construction and Reload run the same
 * sequence: detect Windows, read the home directory, pick the config directory, then parse the
 * file. The file's paths table can override the four base roots, and platform defaults fill any
 * still unset. Get and Set read and change header/key pairs in memory only; Save writes them out,
 * creating the config directory if needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Nett;

namespace OmniConfigCs
{
    public class OmniConfig
    {
        
        /// <summary>
        /// Filled from the file, or an empty dictionary if reading fails before it was ever set, so
        /// after construction Get and Set never meet a null table.
        /// </summary>
        private Dictionary<string, dynamic> tomlDict = null;
        private bool _isWindows;
        private string _localAppData = null;
        private string _homePath = null;
        private static readonly string _nvidiaRootDirName = ".nvidia-omniverse";
        private string _configFilePath = null; // platform dependent
        
        private string _baseConfigPath = null;
        public string BaseConfigPath { get => _baseConfigPath; }
        
        private string _baseDataPath = null;
        public string BaseDataPath { get => _baseDataPath; }

        private string _baseCachePath = null;
        public string BaseCachePath { get => _baseCachePath; }

        private string _baseLibraryPath = null;
        public string BaseLibraryPath { get => _baseLibraryPath; }

        private string _baseLogPath = null;
        public string BaseLogPath { get => _baseLogPath; }

        public bool IsWindows { get => _isWindows; }
        private OmniFileAttributes omniFileAttributes = new OmniFileAttributes();

        public OmniConfig()
        {
            SetupConfig();
        }


        private void SetupConfig()
        {
            // The order matters: GetHomePath reads _isWindows, GetBaseConfigPath reads _homePath,
            // and the file path must be set before ParseConfigFile opens it.
            _isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            if (_isWindows)
            {
                _localAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA");
            }
            GetHomePath();
            GetBaseConfigPath();
            _configFilePath = Path.Join(_baseConfigPath, "omniverse.toml");
            ParseConfigFile();
            
        }

        public dynamic Get(string Header, string Key)
        {
            if (tomlDict.ContainsKey(Header))
            {
                Dictionary<string,dynamic> header = tomlDict[Header];
                if (header.ContainsKey(Key))
                {
                    return header[Key];
                }
            }

            return null;
        }

        /// <summary>
        /// An absent header gets a new table, while an existing one is changed in place. The Remove
        /// calls ahead of each Add are needed because Add throws on an existing key.
        /// </summary>
        public void Set(string Header, string Key, dynamic Value)
        {
            Dictionary<string,dynamic> header = new Dictionary<string, dynamic>();
            if (tomlDict.ContainsKey(Header))
            {
                header = tomlDict[Header];
                tomlDict.Remove(Header);
            }

            if (header.ContainsKey(Key))
            {
                header.Remove(Key);
            }

            header.Add(Key, Value);
            tomlDict.Add(Header, header);

        }

        public void Save()
        {
            if (!Directory.Exists(_baseConfigPath))
            {
                Directory.CreateDirectory(_baseConfigPath);
            }
            // Clearing a read-only flag first lets the write replace the file. Only the dictionary
            // is written, so base paths filled from defaults are not added to it.
            omniFileAttributes.RemoveReadOnlyAttributes(_configFilePath);
            Toml.WriteFile(tomlDict, _configFilePath);
        }

        /// <summary>
        /// Re-parses the file, so Set changes not yet saved are lost when parsing succeeds. Base
        /// paths already set stay in place if the paths table no longer provides them, because
        /// defaults are only applied to nulls.
        /// </summary>
        public void Reload()
        {
            SetupConfig();
        }

        private void ParseConfigFile()
        {
            try
            {
                TomlTable tomlTable = Toml.ReadFile(_configFilePath);
                tomlDict = tomlTable.ToDictionary();
                // Each root is taken only when its value is a string, so a number under data_root,
                // for example, leaves the default to decide.
                if (tomlDict.ContainsKey("paths"))
                {
                    Dictionary<string, dynamic> pathsTable = tomlDict["paths"];
                    Console.WriteLine();
                    if (pathsTable.ContainsKey("data_root") &&
                        pathsTable["data_root"].GetType().Equals(typeof(string))
                    )
                    {
                        _baseDataPath = pathsTable["data_root"];
                    }

                    if (pathsTable.ContainsKey("cache_root") &&
                        pathsTable["cache_root"].GetType().Equals(typeof(string))
                    )
                    {
                        _baseCachePath = pathsTable["cache_root"];
                    }

                    if (pathsTable.ContainsKey("library_root") &&
                        pathsTable["library_root"].GetType().Equals(typeof(string))
                    )
                    {
                        _baseLibraryPath = pathsTable["library_root"];
                    }

                    if (pathsTable.ContainsKey("logs_root") &&
                        pathsTable["logs_root"].GetType().Equals(typeof(string))
                    )
                    {
                        _baseLogPath = pathsTable["logs_root"];
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error: {e.Message}");
                // A failure after the dictionary was assigned, such as a paths entry that is not a
                // table, keeps the parsed contents; only a failed read with no earlier dictionary
                // leaves an empty one.
                if (tomlDict == null)
                {
                    tomlDict = new Dictionary<string, dynamic>();
                }
            }

            // Defaults fill only roots still null. For example, on Linux with HOME at /h and no
            // XDG_DATA_HOME, the data root becomes /h/.local/share/ov/data.
            if (_baseDataPath == null) { SetDefaultBaseDataPath(); }

            if (_baseCachePath == null) { SetDefaultBaseCachePath(); }

            if (_baseLibraryPath == null) { SetDefaultBaseLibraryPath(); }

            // Unlike the other roots, the log default has no platform branch: it is always under
            // the home directory's .nvidia-omniverse folder.
            if (_baseLogPath == null) {_baseLogPath = Path.Join(_homePath, _nvidiaRootDirName, "logs"); }

        }

        private void GetBaseConfigPath()
        {
            // A non-empty OMNI_CONFIG_PATH wins; an unset or empty variable falls back to the
            // config folder under .nvidia-omniverse in the home directory.
            string env_config_path = Environment.GetEnvironmentVariable("OMNI_CONFIG_PATH");
            
            if (env_config_path != null && env_config_path != "")
            {
                _baseConfigPath = env_config_path;
            }
            else
            {
                _baseConfigPath = Path.Join(_homePath , _nvidiaRootDirName , "config");
            }
        }

        /// <summary>
        /// Windows uses LOCALAPPDATA; elsewhere it uses XDG_DATA_HOME, or .local/share under home
        /// when that is unset or empty. SetDefaultBaseLibraryPath picks its base the same way and
        /// differs only in ending with pkg instead of data.
        /// </summary>
        private void SetDefaultBaseDataPath()
        {
            string basePathWithPlatformDependentPath;
            if (_isWindows)
            {
                basePathWithPlatformDependentPath = _localAppData;
            }
            else
            {
                basePathWithPlatformDependentPath= Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (basePathWithPlatformDependentPath == null || basePathWithPlatformDependentPath == "")
                {
                    basePathWithPlatformDependentPath = Path.Join(_homePath, ".local", "share");
                }
            }

            _baseDataPath = Path.Join(basePathWithPlatformDependentPath, "ov", "data");
        }

        /// <summary>
        /// On non-Windows the ov folder sits directly under the cache base, e.g. an XDG_CACHE_HOME
        /// of /c gives /c/ov.
        /// </summary>
        private void SetDefaultBaseCachePath()
        {
            if (_isWindows)
            {
                _baseCachePath = Path.Join(_localAppData, "ov", "cache");
            }
            else
            {
                string basePathWithPlatformDependentPath = Environment.GetEnvironmentVariable("XDG_CACHE_HOME");
                if (basePathWithPlatformDependentPath == null || basePathWithPlatformDependentPath == "")
                {
                    basePathWithPlatformDependentPath = Path.Join(_homePath, ".cache");
                }

                _baseCachePath = Path.Join(basePathWithPlatformDependentPath, "ov");

            }
        }

        private void SetDefaultBaseLibraryPath()
        {
            string basePathWithPlatformDependentPath;
            if (_isWindows)
            {
                basePathWithPlatformDependentPath = _localAppData;
            }
            else
            {
                basePathWithPlatformDependentPath= Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (basePathWithPlatformDependentPath == null || basePathWithPlatformDependentPath == "")
                {
                    basePathWithPlatformDependentPath = Path.Join(_homePath, ".local", "share");
                }
            }

            _baseLibraryPath = Path.Join(basePathWithPlatformDependentPath, "ov", "pkg");
        }
        
        /// <summary>
        /// Uses USERPROFILE on Windows and HOME elsewhere. The config and log paths, and the
        /// non-Windows fallback data, cache and library defaults, are built under this value.
        /// </summary>
        private void GetHomePath()
        {
            if (_isWindows)
            {
                _homePath = Environment.GetEnvironmentVariable("USERPROFILE");
            }
            else
            {
                _homePath = Environment.GetEnvironmentVariable("HOME");
            }
        }
    }
}
