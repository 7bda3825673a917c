// Stand-in for Xamarin.Essentials (not the real library): Preferences kept as JSON in <LocalApplicationData>/Preferences.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Preferences.json");

        static Dictionary<string, string> Read()
        {
            lock (gate)
                return File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
        }

        static void Write(Action<Dictionary<string, string>> change)
        {
            lock (gate)
            {
                var all = Read();
                change(all);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }
        }

        static T Get<T>(string key, T defaultValue, Func<string, T> parse) =>
            Read().TryGetValue(key, out var s) && s != null ? parse(s) : defaultValue;

        static void Store(string key, string value) => Write(all => all[key] = value);

        public static int Get(string key, int defaultValue) => Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);

        public static void Set(string key, int value) => Store(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, bool value) => Store(key, value ? "true" : "false");
    }
}
