// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls. The keys live in a JSON
// file (FilePath: UNITY_PLAYERPREFS, else PlayerPrefs.txt in the current directory), read at the first
// use and written on every change, so a save survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath;
        static Dictionary<string, object> keys; // int or string values

        public static string FilePath
        {
            get
            {
                if (filePath == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                    filePath = string.IsNullOrEmpty(env) ? "PlayerPrefs.txt" : env;
                }
                return filePath;
            }
            set { filePath = value; keys = null; }
        }

        static Dictionary<string, object> Keys
        {
            get
            {
                if (keys != null) return keys;
                keys = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    var stored = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                    if (stored != null)
                        foreach (var pair in stored)
                            keys[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? (object)pair.Value.GetInt32() : pair.Value.GetString();
                }
                return keys;
            }
        }

        static void Write()
        {
            var options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Keys, options));
        }

        public static bool HasKey(string key) { return Keys.ContainsKey(key); }

        public static string GetString(string key) { return Keys.TryGetValue(key, out object v) && v is string s ? s : ""; }

        public static int GetInt(string key) { return Keys.TryGetValue(key, out object v) && v is int i ? i : 0; }

        public static void SetString(string key, string value) { Keys[key] = value ?? ""; Write(); }

        public static void SetInt(string key, int value) { Keys[key] = value; Write(); }

        public static void DeleteKey(string key) { if (Keys.Remove(key)) Write(); }
    }
}
