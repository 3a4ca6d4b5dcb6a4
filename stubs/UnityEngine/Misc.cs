// Stand-in for the Unity 4 engine (UnityEngine): Application, Debug, PlayerPrefs (a file), WWW (local files only) and audio (printed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// This file stands in for Unity services with local actions: requests are printed through
    /// Engine.Log, preferences live in one text file under persistentDataPath, WWW reads only local
    /// files synchronously, and audio is printed instead of played.
    /// </summary>
    public static class Application
    {
        /// <summary>The data folder the host gave Engine.Reset.</summary>
        public static string persistentDataPath { get; internal set; } = "";

        /// <summary>Only records the request; Engine.Frame loads the level at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.pendingLevel = name; }

        public static void OpenURL(string url) { Engine.Log("[open url] " + url); }

        /// <summary>A call to the hosting web page: printed.</summary>
        public static void ExternalCall(string functionName, params object[] args)
        {
            Engine.Log("[page call] " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        /// <summary>
        /// Only prints a line here; Unity's Debug.Break pauses the editor.
        /// </summary>
        public static void Break() { Engine.Log("Debug.Break"); }
    }

    /// <summary>Kept in &lt;persistentDataPath&gt;/PlayerPrefs.txt, one "key \t int|string \t value" a line.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        static string FilePath
        {
            get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        public static bool HasKey(string key) { return _values.ContainsKey(key); }
        public static int GetInt(string key) { return _values.TryGetValue(key, out var v) && v is int i ? i : 0; }
        public static string GetString(string key) { return _values.TryGetValue(key, out var v) && v is string s ? s : ""; }
        /// <summary>
        /// Each set rewrites the whole file at once, unlike Unity, which writes preferences to disk
        /// on Save or on quit.
        /// </summary>
        public static void SetInt(string key, int value) { _values[key] = value; Save(); }
        public static void SetString(string key, string value) { _values[key] = value ?? ""; Save(); }

        public static void Save()
        {
            var path = FilePath;
            if (path == null) return;
            var text = new StringBuilder();
            foreach (var kv in _values)
                text.Append(Escape(kv.Key)).Append('\t').Append(kv.Value is int ? "int" : "string").Append('\t')
                    .Append(Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
            File.WriteAllText(path, text.ToString());
        }

        /// <summary>Engine.Reset: the values in the data folder's file (none if there is no file).</summary>
        internal static void Load()
        {
            _values.Clear();
            var path = FilePath;
            if (path == null || !File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                var key = Unescape(parts[0]);
                var value = Unescape(parts[2]);
                if (parts[1] == "int") _values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else _values[key] = value;
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    /// <summary>A local path or file:// URL loads at once; there is no network, so anything else fails.</summary>
    public class WWW : IDisposable
    {
        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Texture2D texture { get; private set; }
        public bool isDone { get { return true; } }

        public WWW(string url)
        {
            this.url = url;
            bool local = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://");
            if (!local)
            {
                error = "no network (stand-in: the machine has no network)";
                return;
            }
            var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
                return;
            }
            bytes = File.ReadAllBytes(path);
            texture = new Texture2D(0, 0) { name = Path.GetFileNameWithoutExtension(path) };
            texture.LoadImage(bytes);
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose aborts a running download and frees the object's
        /// data.
        /// </summary>
        public void Dispose() { }
    }

    public class AudioClip : Object { }

    /// <summary>Nothing is heard: what is played is printed.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute, loop;
        public AudioClip clip;

        public void Play() { Print(clip, loop); }

        public void PlayOneShot(AudioClip clip) { Print(clip, false); }

        void Print(AudioClip played, bool looping)
        {
            Engine.Log("[audio] " + gameObject.name + " plays " + (played is null ? "" : played.name)
                       + (looping ? " (loop)" : "") + (mute ? " (muted)" : ""));
        }
    }
}
