/*
 * Tests the file helpers against fixture files that each test writes into its own temporary folder
 * from TempFolder. They cover the component config's [main] table and Save, TOML keys under
 * headers, XML XPath in a default namespace, YAML line writes, and the read-only flag. Each test
 * checks results through the helper's own getters, and where layout matters, through the raw file
 * text.
 */
using System.IO;
using Xunit;

namespace OmniConfigCs.Tests
{
    public class FileConfigTests : TempFolder
    {
        [Fact]
        public void ComponentConfigReadsMainAndSavesOverAReadOnlyFile()
        {
            string file = Path.Join(Folder, "comp.toml");
            // Besides [main], the fixture has a top-level title and an [other] table, so that the
            // checks after Save can show the rewrite kept them.
            File.WriteAllText(file, "title = \"kept\"\n[main]\ninstdir = \"/opt/viewer\"\n" +
                "parent_product_name = \"suite\"\nproduct_name = \"viewer\"\nversion = \"1.4.2\"\n" +
                "exe_name = \"viewer.sh\"\nexe_cmdline = \"--fast\"\nauto_launch = true\nuse_launcher = true\n" +
                "[other]\nname = \"kept\"\n");
            // Building over a file that does not exist is expected not to throw; its properties
            // stay null and false.
            OmniComponentConfig absent = new OmniComponentConfig(Path.Join(Folder, "absent.toml"));
            Assert.Null(absent.ProductName);
            Assert.False(absent.AutoLaunch);

            OmniComponentConfig config = new OmniComponentConfig(file);
            Assert.Equal("/opt/viewer", config.InstallPath);
            Assert.Equal("suite", config.ParentProductName);
            Assert.Equal("viewer", config.ProductName);
            Assert.Equal("1.4.2", config.Version);
            Assert.Equal("viewer.sh", config.ExeName);
            Assert.Equal("--fast", config.ExeArgs);
            Assert.True(config.AutoLaunch);
            Assert.True(config.UseLauncher);

            // The new version is expected to be visible through Version at once, before any Save.
            config.SetConfigKeyValue("version", "2.0.0");
            Assert.Equal("2.0.0", config.Version);
            // Making the file read-only means Save can only succeed by clearing the flag, which
            // the next assertion checks is gone afterwards.
            new OmniFileAttributes().SetReadOnlyAttributes(file);
            config.Save();

            Assert.False(File.GetAttributes(file).HasFlag(FileAttributes.ReadOnly));
            Assert.Equal("2.0.0", new OmniComponentConfig(file).Version);
            // A separate OmniTomlConfig reads [other], so this confirms that Save wrote back the
            // whole document, not only [main].
            Assert.Equal("kept", new OmniTomlConfig().GetTomlKeyValue(file, "other", "name"));
            Assert.Contains("title = \"kept\"", File.ReadAllText(file));
        }

        [Fact]
        public void TomlConfigSetsAndGetsKeysUnderHeaders()
        {
            // The "missing" folder does not exist, so the first SetTomlKeyValue must create both
            // the directory and the file.
            string file = Path.Join(Folder, "missing", "new.toml");
            OmniTomlConfig toml = new OmniTomlConfig();
            toml.SetTomlKeyValue(file, "first", "key", "old");
            toml.SetTomlKeyValue(file, "second", "count", 3);
            toml.SetTomlKeyValue(file, "first", "key", "new");

            Assert.Equal("new", toml.GetTomlKeyValue(file, "first", "key"));
            // The int 3 that was written reads back as the long 3L, because TOML integers come
            // back as 64-bit values.
            Assert.Equal(3L, toml.GetTomlKeyValue(file, "second", "count"));

            // An unclosed header followed by a key with no value is invalid TOML, and the getter
            // is expected to return null rather than throw.
            File.WriteAllText(file, "[first\nkey = ");
            Assert.Null(toml.GetTomlKeyValue(file, "first", "key"));
        }

        [Fact]
        public void XmlConfigGetsAndSetsAnElementInTheDefaultNamespace()
        {
            string file = Path.Join(Folder, "config.xml");
            File.WriteAllText(file, "<config xmlns=\"urn:test\"><name>old</name></config>");
            OmniXmlConfig xml = new OmniXmlConfig();

            // The ns prefix in the XPath has to resolve to the document's default namespace
            // urn:test, or the path would match nothing.
            Assert.Equal("old", xml.GetXmlElementValue(file, "/ns:config/ns:name"));
            xml.SetXmlElementValue(file, "/ns:config/ns:name", "new");
            Assert.Equal("new", xml.GetXmlElementValue(file, "/ns:config/ns:name"));

            // Without an xmlns, the element sits in no namespace, so the ns-prefixed path finds
            // nothing and yields null.
            File.WriteAllText(file, "<config><name>old</name></config>");
            Assert.Null(xml.GetXmlElementValue(file, "/ns:config/ns:name"));
        }

        [Fact]
        public void YamlConfigWritesValuesAndReplacesAKeysLineKeepingNestedOnes()
        {
            string file = Path.Join(Folder, "missing", "config.yaml");
            OmniYamlConfig yaml = new OmniYamlConfig();
            yaml.SetYamlKeyValue(file, "enabled", true);
            yaml.SetYamlKeyValue(file, "count", 3);
            yaml.SetYamlKeyValue(file, "name", "viewer");
            // Setting count again replaces its line instead of adding a second one, so five
            // distinct keys leave exactly five lines.
            yaml.SetYamlKeyValue(file, "count", 4);
            yaml.SetYamlKeyValue(file, "ratio", 1.5);
            yaml.SetYamlKeyValue(file, "empty", null);

            Assert.Equal("true", yaml.GetYamlKeyValue(file, "enabled"));
            Assert.Equal("4", yaml.GetYamlKeyValue(file, "count"));
            Assert.Equal("viewer", yaml.GetYamlKeyValue(file, "name"));
            Assert.Equal("1.5", yaml.GetYamlKeyValue(file, "ratio"));
            // The key that was set to null reads back as an empty string.
            Assert.Equal("", yaml.GetYamlKeyValue(file, "empty"));
            Assert.Equal(5, File.ReadAllLines(file).Length);

            // Only the top-level name line may change; the indented host, ports and list lines
            // under server must stay as written.
            File.WriteAllText(file, "server:\n  host: a\n  ports:\n    - 1\nname: old\n");
            yaml.SetYamlKeyValue(file, "name", "new");
            // Replacing CRLF with LF keeps the comparison independent of the platform's line
            // endings.
            Assert.Equal("server:\n  host: a\n  ports:\n    - 1\nname: new\n",
                File.ReadAllText(file).Replace("\r\n", "\n"));
        }

        [Fact]
        public void FileAttributesToggleOnlyTheReadOnlyFlag()
        {
            // A dot file is Hidden here, so the flags beside ReadOnly are not empty.
            string file = Path.Join(Folder, ".file");
            File.WriteAllText(file, "");
            // The flags read before any change let the assertions check that only ReadOnly is
            // added and then removed, with the other flags left exactly as they were.
            FileAttributes before = File.GetAttributes(file);
            OmniFileAttributes attributes = new OmniFileAttributes();

            attributes.SetReadOnlyAttributes(file);
            Assert.Equal(before | FileAttributes.ReadOnly, File.GetAttributes(file));
            attributes.RemoveReadOnlyAttributes(file);
            Assert.Equal(before, File.GetAttributes(file));
        }
    }
}
