// Stand-in for the engine's services: time, screen, input, saved settings, resources, log, GUI labels and the
// Android bridge (java/util/Locale only, answered from .NET's current culture).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Time {
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 720 × 1280, whereas Unity reports the device's screen.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public struct Touch {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public enum KeyCode { None, Escape }

    // The host sets these for one frame.
    public static class Input {
        public static Touch[] touches = new Touch[0];
        public static KeyCode keyDown;

        public static bool GetKeyDown(KeyCode key) {
            return key == keyDown;
        }
    }

    public static class Application {
        public static void Quit() {
            Engine.Broadcast("OnApplicationQuit");
            Engine.Broadcast("OnDestroy");
            Engine.running = false;
        }
    }

    public static class PlayerPrefs {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values {
            get {
                if (values == null) {
                    values = File.Exists(file)
                        ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue) {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            Values[key] = value;
        }

        /// <summary>
        /// Unity also writes the values when the application quits; here they reach the file only
        /// through Save.
        /// </summary>
        public static void Save() {
            File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
        }

        internal static void Clear() {
            File.Delete(file);
            values = null;
        }
    }

    public static class Resources {
        public static Object[] LoadAll(string path, Type systemTypeInstance) {
            // The type argument is ignored: every file in the folder comes back as a TextAsset
            // read whole, whereas Unity returns only assets of the given type.
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path))
                .Select(f => new TextAsset { name = Path.GetFileNameWithoutExtension(f), text = File.ReadAllText(f) }).ToArray<Object>();
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine(message);
        }

        // The editor draws the ray; there is no editor here.
        public static void DrawRay(Vector3 start, Vector3 direction) {
        }
    }

    public static class GUI {
        public static readonly List<(Rect rect, string text, GUIStyle style)> labels = new List<(Rect, string, GUIStyle)>();

        public static void Label(Rect position, string text, GUIStyle style) {
            // Unlike Unity, nothing is drawn; the label is only recorded for the host to read.
            labels.Add((position, text, style));
        }
    }

    public enum TextAnchor { UpperLeft, UpperRight }

    public class GUIStyleState {
        public Color textColor = Color.white;
    }

    public class GUIStyle {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        // The name picks a style of the skin; the skin's "label" is the only one asked for, and it is the default.
        public GUIStyle(string styleName) {
        }
    }

    public class AndroidJavaObject {
        readonly CultureInfo locale;

        internal AndroidJavaObject(CultureInfo locale) {
            this.locale = locale;
        }

        // getDisplayLanguage(inLocale): the locale's language, named in English, the only inLocale asked for.
        public T Call<T>(string methodName, params object[] args) {
            return (T)(object)locale.EnglishName.Split(" (")[0];
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(null) {
        }

        // getDefault: the device's locale.
        public T CallStatic<T>(string methodName) {
            return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture);
        }

        // US: the US English locale.
        public T GetStatic<T>(string fieldName) {
            return (T)(object)new AndroidJavaObject(new CultureInfo("en-US"));
        }
    }
}
