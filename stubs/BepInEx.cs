// Stand-in for BepInEx, the host that loads the plug-in, and its config files. It does the work that the mod asks
// of it, written from the mod's calls, not from BepInEx's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
            HardDependency = 1,
            SoftDependency = 2
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
    }

    public static class Paths
    {
        public static string ConfigPath
        {
            // BepInEx puts this folder under its own root in the game's folder; this stub builds
            // it from the current directory, so the .cfg lands wherever the program is run from.
            get { return Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config"); }
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin plugin = (BepInPlugin)Attribute.GetCustomAttribute(this.GetType(), typeof(BepInPlugin));
            this.Config = new ConfigFile(Path.Combine(Paths.ConfigPath, plugin.GUID + ".cfg"), true);
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    // The file holds each bound entry under its [section]: its description as a comment, then "key = value".
    public class ConfigFile
    {
        private readonly Dictionary<string, string> fileValues = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, string>> boundEntries = new List<KeyValuePair<string, string>>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            this.ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (string line in File.ReadAllLines(configPath).Select(line => line.Trim()))
                {
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (!line.StartsWith("#") && line.Contains("="))
                    {
                        this.fileValues[section + "\n" + line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                    }
                }
            }
            else if (saveOnInit)
            {
                this.Save();
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            T value = defaultValue;
            if (this.fileValues.TryGetValue(section + "\n" + key, out string text))
            {
                try
                {
                    value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception exception) when (exception is FormatException || exception is OverflowException)
                {
                    Console.WriteLine("[Warning: BepInEx] Setting \"{0}\" has the value \"{1}\", which is not a {2}; its default {3} is used.", key, text, typeof(T).Name, defaultValue);
                }
            }
            this.boundEntries.Add(new KeyValuePair<string, string>(section, string.Format(CultureInfo.InvariantCulture, "## {0}\n# Default value: {1}\n{2} = {3}\n", description, defaultValue, key, value)));
            this.Save();
            return new ConfigEntry<T>(value);
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.ConfigFilePath));
            File.WriteAllText(this.ConfigFilePath, string.Concat(this.boundEntries.GroupBy(entry => entry.Key).Select(section => "[" + section.Key + "]\n\n" + string.Join("\n", section.Select(entry => entry.Value)) + "\n")));
        }
    }

    public sealed class ConfigEntry<T>
    {
        public ConfigEntry(T value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Setting Value here only stores it; in BepInEx it raises SettingChanged and by default
        /// saves the file.
        /// </summary>
        public T Value { get; set; }
    }
}
