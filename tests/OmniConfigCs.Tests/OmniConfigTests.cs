/*
 * Tests how OmniConfig finds its five roots, first from OMNI_CONFIG_PATH and the [paths] table of
 * omniverse.toml, then from HOME and the XDG variables. It also tests that Set, Save, Get and
 * Reload round-trip through that file. Every environment variable a test changes is saved when the
 * instance is built and restored in Dispose.
 */
using System;
using System.IO;
using Xunit;

namespace OmniConfigCs.Tests
{
    /// <summary>
    /// These tests change environment variables; as one class they form one xunit collection, so
    /// they never run at the same time as one another.
    /// </summary>
    public class OmniConfigTests : TempFolder
    {
        /// <summary>
        /// Only these variables are saved and restored, so a test that changed any other one would
        /// leak it into later tests.
        /// </summary>
        private static readonly string[] Variables = { "OMNI_CONFIG_PATH", "HOME", "XDG_DATA_HOME", "XDG_CACHE_HOME" };
        /// <summary>
        /// xunit builds a new instance for each test, so these are the values from just before that
        /// test; null means unset.
        /// </summary>
        private readonly string[] _saved = Array.ConvertAll(Variables, Environment.GetEnvironmentVariable);

        public override void Dispose()
        {
            // Setting a saved null removes the variable again, so a variable that was unset before
            // is unset afterwards too.
            for (int i = 0; i < Variables.Length; i++)
            {
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
            }

            base.Dispose();
        }

        [Fact]
        public void RootsComeFromThePathsTableOfTheConfigFile()
        {
            Environment.SetEnvironmentVariable("OMNI_CONFIG_PATH", Folder);
            // The keys data_root, cache_root, library_root and logs_root feed BaseDataPath,
            // BaseCachePath, BaseLibraryPath and BaseLogPath.
            File.WriteAllText(Path.Join(Folder, "omniverse.toml"),
                "[paths]\ndata_root = \"/d\"\ncache_root = \"/c\"\nlibrary_root = \"/l\"\nlogs_root = \"/g\"\n");

            OmniConfig config = new OmniConfig();

            Assert.Equal(Folder, config.BaseConfigPath);
            Assert.Equal("/d", config.BaseDataPath);
            Assert.Equal("/c", config.BaseCachePath);
            Assert.Equal("/l", config.BaseLibraryPath);
            Assert.Equal("/g", config.BaseLogPath);
        }

        [Fact]
        public void DefaultsFollowHomeAndTheXdgVariables()
        {
            // All the other variables are cleared, so HOME alone drives the defaults: with
            // HOME=/h, data is /h/.local/share/ov/data and logs is /h/.nvidia-omniverse/logs.
            Environment.SetEnvironmentVariable("OMNI_CONFIG_PATH", null);
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CACHE_HOME", null);

            OmniConfig config = new OmniConfig();

            Assert.Equal(Path.Join(Folder, ".nvidia-omniverse", "config"), config.BaseConfigPath);
            Assert.Equal(Path.Join(Folder, ".local", "share", "ov", "data"), config.BaseDataPath);
            Assert.Equal(Path.Join(Folder, ".cache", "ov"), config.BaseCachePath);
            Assert.Equal(Path.Join(Folder, ".local", "share", "ov", "pkg"), config.BaseLibraryPath);
            Assert.Equal(Path.Join(Folder, ".nvidia-omniverse", "logs"), config.BaseLogPath);

            Environment.SetEnvironmentVariable("XDG_DATA_HOME", "/xdg/data");
            Environment.SetEnvironmentVariable("XDG_CACHE_HOME", "/xdg/cache");
            Directory.CreateDirectory(config.BaseConfigPath);
            // A non-string data_root is expected to be ignored, so the data root falls back to
            // XDG_DATA_HOME, giving /xdg/data/ov/data.
            File.WriteAllText(Path.Join(config.BaseConfigPath, "omniverse.toml"), "[paths]\ndata_root = 5\n");

            // A new instance is built so that the changed variables and the new file are read.
            config = new OmniConfig();

            Assert.Equal("/xdg/data/ov/data", config.BaseDataPath);
            Assert.Equal("/xdg/cache/ov", config.BaseCachePath);
            Assert.Equal("/xdg/data/ov/pkg", config.BaseLibraryPath);
        }

        [Fact]
        public void SetSaveAndReloadWriteTheFileAndPickUpItsRoots()
        {
            // The config folder does not exist yet, as on a first run.
            string folder = Path.Join(Folder, "config");
            // The folder does not exist yet, and Save is expected to create it along with
            // omniverse.toml.
            Environment.SetEnvironmentVariable("OMNI_CONFIG_PATH", folder);
            OmniConfig first = new OmniConfig();
            first.Set("paths", "data_root", "/old");
            first.Save();
            Assert.True(File.Exists(Path.Join(folder, "omniverse.toml")));

            OmniConfig second = new OmniConfig();
            Assert.Equal("/old", second.BaseDataPath);
            second.Set("paths", "data_root", "/new");
            second.Set("extra", "key", "value");
            second.Save();
            // Reload is expected to reread the file that second saved, so first's data root
            // becomes /new.
            first.Reload();

            Assert.Equal("value", new OmniConfig().Get("extra", "key"));
            Assert.Equal("/new", first.BaseDataPath);
            // Get returns null whether the table or only the key is missing.
            Assert.Null(first.Get("missing", "key"));
            Assert.Null(first.Get("extra", "missing"));
        }
    }
}
