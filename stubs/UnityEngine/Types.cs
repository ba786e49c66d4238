// Plain stand-in for the Unity engine, not the engine itself: values, time, settings and assets.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 size { get { return new Vector2(width, height); } }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        public static float Clamp01(float value)
        {
            return Math.Max(0, Math.Min(1, value));
        }
    }

    /// <summary>Real seconds, read at the start of each frame.</summary>
    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        internal static float RealTime()
        {
            return (float)Clock.Elapsed.TotalSeconds;
        }

        internal static void NextFrame()
        {
            float now = RealTime();
            deltaTime = now - time;
            time = now;
        }
    }

    /// <summary>A fixed tablet screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 800 in this stub, unlike Unity, where width and height report the
        /// actual screen or window size in pixels.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 800; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Writes only to standard output here, whereas Unity sends the message to its console
            // and log file.
            Console.WriteLine(message);
        }
    }

    /// <summary>Kept as key=value lines in PlayerPrefs.txt in the working directory.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static readonly object Lock = new object();
        private static Dictionary<string, string> _Values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_Values == null)
                {
                    _Values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            int split = line.IndexOf('=');
                            if (split > 0)
                            {
                                _Values[line.Substring(0, split)] = line.Substring(split + 1);
                            }
                        }
                    }
                }
                return _Values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (Lock)
            {
                string value;
                return Values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (Lock)
            {
                Values[key] = value;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        /// <summary>
        /// Values reach PlayerPrefs.txt only through Save in this stub, whereas Unity also writes
        /// its preferences to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            lock (Lock)
            {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in Values)
                {
                    lines.Add(pair.Key + "=" + pair.Value);
                }
                File.WriteAllLines(FileName, lines);
            }
        }
    }

    /// <summary>
    /// Loads from the Resources folder beside the running program: a text asset gets the file's
    /// text, other assets are blank placeholders named after the path; null when there is no file.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new()
        {
            string directory = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            // The first file found under the path's name is taken, whatever its extension or the
            // requested type, whereas Unity loads the asset that matches T.
            string[] files = Directory.Exists(directory) ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0)
            {
                return null;
            }
            T asset = new T();
            // The whole path becomes the name here, while a Unity asset is named after its file,
            // without folders or extension.
            asset.name = path;
            TextAsset text = asset as TextAsset;
            if (text != null)
            {
                text.text = File.ReadAllText(files[0]);
            }
            return asset;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text { get; set; }
    }

    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip { get; set; }
    }

    public class LineRenderer : MonoBehaviour
    {
        private Vector3[] _Positions = new Vector3[0];

        public bool enabled { get; set; }

        public int positionCount
        {
            get { return _Positions.Length; }
            set { Array.Resize(ref _Positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _Positions, Math.Min(positions.Length, _Positions.Length));
        }

        public Vector3 GetPosition(int index)
        {
            return _Positions[index];
        }
    }
}
