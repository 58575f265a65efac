// Stand-in for Plugin.Settings (not served): the values are kept in a JSON file in the app's folder,
// so they survive a restart. The head sets FilePath to a file in the app's folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        double GetValueOrDefault(string key, double defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, double value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static string FilePath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "settings.json");

        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        readonly object _lock = new object();

        T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
                return Load().TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        }

        bool Set(string key, object value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(CrossSettings.FilePath));
                File.WriteAllText(CrossSettings.FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        static Dictionary<string, object> Load()
        {
            return File.Exists(CrossSettings.FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(CrossSettings.FilePath))
                : new Dictionary<string, object>();
        }

        /// <summary>
        /// This stub ignores fileName and keeps every key in the one JSON file at
        /// CrossSettings.FilePath. In Plugin.Settings, fileName selects a separate named
        /// preferences store.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, defaultValue);
        public double GetValueOrDefault(string key, double defaultValue, string fileName = null) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(key, value);
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(key, value);
        public bool AddOrUpdateValue(string key, double value, string fileName = null) => Set(key, value);
    }
}
