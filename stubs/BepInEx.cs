// Stand-in for BepInEx, the mod loader: the plug-in attribute, the base class, the config file and the logger.
using BepInEx.Configuration;
using BepInEx.Logging;
using IniParser;
using IniParser.Model;
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string GUID;
        public readonly string Name;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }

        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly IniData data;

        public ConfigFile(string path)
        {
            if (File.Exists(path))
            {
                FileIniDataParser parser = new FileIniDataParser();
                parser.Parser.Configuration.CommentString = "#";
                data = parser.ReadFile(path);
            }
        }

        /// <summary>
        /// Unlike BepInEx, Bind here only reads: a missing file, section or key gives the default,
        /// and nothing is written back to the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            string value = data?[section]?[key];
            T read = value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            return new ConfigEntry<T> { Value = read };
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        /// <summary>
        /// The acceptable values are ignored here, so out-of-range settings stay as read, where
        /// BepInEx clamps them.
        /// </summary>
        public ConfigDescription(string description, object acceptableValues = null) { }
    }

    public class AcceptableValueRange<T>
    {
        public AcceptableValueRange(T minValue, T maxValue) { }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info: {sourceName}] {data}");

        public void LogError(object data) => Console.WriteLine($"[Error: {sourceName}] {data}");
    }
}
