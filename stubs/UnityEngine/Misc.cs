// Stand-in for the Unity engine (UnityEngine): plain, only what the game scripts, the example and the tests call.
// Application, PlayerPrefs, JsonUtility, Resources, TextAsset, Debug, Screen, QualitySettings, GUILayout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        // Ends the host's loop.
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    // Kept from one start to the next in PlayerPrefs.json beside the program: the host loads it
    // when the game starts and saves it when the game ends or quits.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(values));

        public static void Load()
        {
            values.Clear();
            if (File.Exists(file))
            {
                foreach (KeyValuePair<string, JsonElement> v in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                {
                    values[v.Key] = v.Value.ValueKind == JsonValueKind.Number ? v.Value.GetInt32() : v.Value.GetString();
                }
            }
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        // Resources/<path>.json or .txt beside the program, as a TextAsset; null when missing.
        public static Object Load(string path)
        {
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }
    }

    // To standard output, as the lines happen.
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Text(message));

        public static void LogFormat(string format, params object[] args) =>
            Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));

        public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));

        private static string Text(object message) => message is null ? "Null" : message.ToString();
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
    }

    public static class QualitySettings
    {
        internal const int DefaultLevel = 5;
        private static int level = DefaultLevel;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;

        public static int GetQualityLevel() => level;
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    // Labels go to EngineHost.GuiLabels with the name of the object whose OnGUI runs.
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) =>
            EngineHost.GuiLabels.Add((EngineHost.GuiObjectName ?? "", text));

        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static void BeginHorizontal(params GUILayoutOption[] options) { }

        public static void EndHorizontal() { }
    }
}
