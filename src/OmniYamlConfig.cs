/*
 * Reads and writes top-level key: value lines in a YAML file as plain text, without a YAML parser.
 * Getting scans for the first matching line; setting rewrites the whole file, replacing matching
 * lines or appending one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace OmniConfigCs
{
    public class OmniYamlConfig
    {
        private OmniFileAttributes omniFileAttributes = new OmniFileAttributes();


        public dynamic GetYamlKeyValue(string YamlFile, string Key)
        {
            // A missing file throws from the StreamReader constructor rather than returning null.
            using (StreamReader sr = new StreamReader(YamlFile))
            {
                string line = null;
                while((line = sr.ReadLine()) != null)
                {
                    // Only unindented lines match, since the line must begin with the key; nested
                    // keys are not found.
                    if (line.StartsWith(Key + ": "))
                    {
                        // Values are returned as text, so port: 80 yields the string 80, not a
                        // number.
                        string[] lineSplit = line.Split(": ");
                        return lineSplit[1];
                    }
                }

                return null;
            }
        }

        public void SetYamlKeyValue(string YamlFile, string Key, dynamic Value)
        {
            bool keyFound = false;
            string YamlValue = "";
            List<string> newLines = new List<string>();
            
            // Bools are lowercased to match YAML's true/false; any other value is written as its
            // invariant-culture text, and null as an empty value.
            if (Value is bool)
            {
                // For example, true.ToString() gives True, which is written as true.
                YamlValue = Value.ToString().ToLower();
            }
            else if (Value is int)
            {
                YamlValue = Value.ToString();
            }
            else if (Value is string)
            {
                YamlValue = Value.ToString();
            }
            else if (Value != null)
            {
                YamlValue = Convert.ToString(Value, CultureInfo.InvariantCulture);
            }
            
            if (File.Exists(YamlFile))
            {
                using (StreamReader sr = new StreamReader(YamlFile))
                {
                    string line = null;
                    while((line = sr.ReadLine()) != null)
                    {
                        // This match needs no space after the colon, so a block header such as
                        // key: with nothing after it is also replaced. Every matching line is
                        // rewritten, not just the first.
                        if (line.StartsWith(Key + ":"))
                        {
                            keyFound = true;
                            newLines.Add(Key + ": " + YamlValue);
                        }
                        else
                        {
                            newLines.Add(line);
                        }
                    }

                    // A key absent from an existing file is appended as the last line.
                    if (!keyFound)
                    {
                        newLines.Add(Key + ": " + YamlValue);
                    }
                }
            }
            else
            {
                newLines.Add(Key + ": " + YamlValue);
            }

            string directory = Path.GetDirectoryName(YamlFile);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            omniFileAttributes.RemoveReadOnlyAttributes(YamlFile);
            // StreamWriter truncates the file, so the rewritten lines fully replace its previous
            // content.
            using (StreamWriter sw = new StreamWriter(YamlFile))
            {
                foreach (string line in newLines)
                {
                    sw.WriteLine(line);
                }
            }
        }

    }
}
