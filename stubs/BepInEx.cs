// Stand-in for the BepInEx plug-in loader: the plug-in attribute, base class, settings file and log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;

        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public readonly ConfigFile Config;
        public readonly ManualLogSource Logger;

        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile("BepInEx/config/" + info.GUID + ".cfg");
            Logger = new ManualLogSource { sourceName = info.Name };
        }
    }

    public class ManualLogSource
    {
        public string sourceName;

        public void LogInfo(object data) { Console.WriteLine("[" + sourceName + "] " + data); }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Value is a plain field here, so setting it saves nothing and raises no event, unlike
    /// BepInEx, whose setter fires SettingChanged and can save the file.
    /// </summary>
    public class ConfigEntry<T> { public T Value; }

    public class ConfigFile
    {
        readonly string path;
        readonly IniData data;

        // Read once; each Bind writes the file back with every bound setting.
        public ConfigFile(string path)
        {
            this.path = path;
            data = File.Exists(path) ? new FileIniDataParser().ReadFile(path) : new IniData();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            data.Sections.AddSection(section);
            string text = data[section][key];
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            if (text != null) entry.Value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), text) : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));
            data[section][key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            data[section].GetKeyData(key).Comments = new List<string> { description };
            new FileIniDataParser().WriteFile(path, data);
            return entry;
        }
    }
}
