// Stand-in for the BepInEx mod loader's library, which no registry serves: the plug-in
// attributes, the plug-in base class with its config file and logger, and the config file itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1
        }

        // Nothing checks dependencies here: every library the plug-in names is a stand-in beside it.
        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }

    public static class Paths
    {
        // Relative, so it lies under the folder the host is run from.
        public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data) => Write("Info   ", data);
        public void LogWarning(object data) => Write("Warning", data);
        public void LogError(object data) => Write("Error  ", data);

        private void Write(string level, object data)
        {
            Console.WriteLine($"[{level}:{sourceName}] {data}");
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        // Set up from the type's BepInPlugin, as the loader does before Awake.
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"));
            Logger = new ManualLogSource(metadata.Name);
        }

        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// This stub's Value is a plain property, so setting it raises no event and leaves the file
        /// alone; BepInEx's entry raises SettingChanged and saves the file by default.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    /// An ini-style file: [section] headers, "key = value" lines and # comments. Each Bind reads
    /// the key from the file and writes the file back with every entry bound so far.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> fileValues = new Dictionary<(string, string), string>();
        private readonly List<(string section, string key, string description, string defaultText, Func<string> current)> bound =
            new List<(string, string, string, string, Func<string>)>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
            {
                return;
            }

            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    fileValues[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        /// <summary>
        /// A section and key bound a second time get a new entry and a second line in the file
        /// here; BepInEx hands back the entry it already has.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (fileValues.TryGetValue((section, key), out string text))
            {
                try
                {
                    entry.Value = typeof(T).IsEnum
                        ? (T)Enum.Parse(typeof(T), text, true)
                        : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    // A value that does not parse keeps the default.
                }
            }

            bound.Add((section, key, description, Format(defaultValue), () => Format(entry.Value)));
            Save();
            return entry;
        }

        private void Save()
        {
            var lines = new List<string>();
            foreach (var group in bound.GroupBy(b => b.section))
            {
                lines.Add($"[{group.Key}]");
                foreach (var b in group)
                {
                    lines.Add(string.Empty);
                    lines.Add("## " + b.description);
                    lines.Add("# Default value: " + b.defaultText);
                    lines.Add($"{b.key} = {b.current()}");
                }
                lines.Add(string.Empty);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllLines(ConfigFilePath, lines);
        }

        private static string Format(object value)
        {
            return value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
