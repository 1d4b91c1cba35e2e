using System;
using OmniConfigCs;

// Prints the five roots that OmniConfig finds and, given a component TOML file, its product name
// and version.
OmniConfig omniConfig = new OmniConfig();
Console.WriteLine(omniConfig.BaseConfigPath);
Console.WriteLine(omniConfig.BaseDataPath);
Console.WriteLine(omniConfig.BaseCachePath);
Console.WriteLine(omniConfig.BaseLibraryPath);
Console.WriteLine(omniConfig.BaseLogPath);

if (args.Length > 0)
{
    OmniComponentConfig componentConfig = new OmniComponentConfig(args[0]);
    Console.WriteLine(componentConfig.ProductName);
    Console.WriteLine(componentConfig.Version);
}
