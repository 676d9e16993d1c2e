// Stand-in for the Unity engine's services and built-in components (Debug, PlayerPrefs, Application,
// Resources, JsonUtility, Input, Camera, audio, renderers) and for UnityEngine.UI and TextMeshPro.
// Components keep their state only; nothing is drawn. Logs go to stderr, one line each.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("ERROR: " + message);
    }

    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>The folder named by PERSISTENT_DATA_PATH, or a per-user default.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cake-word-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Always LinuxPlayer, whatever the host; Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static void OpenURL(string url) => Console.Error.WriteLine("OpenURL: " + url);
    }

    /// <summary>Kept in PlayerPrefs.json in persistentDataPath, written on Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> prefs;
        private static string loadedFrom;

        private static Dictionary<string, object> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    prefs = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) ? v.ToString() : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        /// <summary>
        /// Only Save writes the file, so values set after the last Save are lost; Unity also saves
        /// PlayerPrefs on quit.
        /// </summary>
        public static void Save() => File.WriteAllText(loadedFrom ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Prefs));
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public class Material
    {
        public Color color = Color.white;
    }

    /// <summary>Reads Resources/ beside the program: NAME.json or NAME.txt as a TextAsset, NAME.png as a Sprite named by its path.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!loaded.TryGetValue(path, out Object asset))
            {
                if (File.Exists(baseName + ".png")) asset = new Sprite { name = path };
                else if (File.Exists(baseName + ".json")) asset = new TextAsset { name = path, text = File.ReadAllText(baseName + ".json") };
                else if (File.Exists(baseName + ".txt")) asset = new TextAsset { name = path, text = File.ReadAllText(baseName + ".txt") };
                loaded[path] = asset;
            }
            return asset as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    /// <summary>The pointer is set by the console player; button edges are taken between frames.</summary>
    public static class Input
    {
        private static bool held, wasHeld, nextHeld;
        private static Vector3 nextPosition;
        public static Vector3 mousePosition { get; private set; }

        public static void SetPointer(Vector3 position, bool buttonHeld)
        {
            nextPosition = position;
            nextHeld = buttonHeld;
        }

        internal static void BeginFrame()
        {
            wasHeld = held;
            held = nextHeld;
            mousePosition = nextPosition;
        }

        /// <summary>
        /// Only button 0 is tracked, so any other button always reads false; Unity reports the
        /// other mouse buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
    }

    public class Camera : Behaviour
    {
        private static Camera mainCamera;
        public static Camera main => mainCamera ?? (mainCamera = new Camera());
        /// <summary>
        /// Returns the point unchanged, so screen and world coordinates are the same here; Unity
        /// maps screen pixels through the camera into world space.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;

        public void Play()
        {
            // Only prints the object's name, and pitch is unused; Unity plays the assigned clip.
            if (AudioListener.volume != 0) Console.Error.WriteLine("sound: " + name);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Material material = new Material();
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class LineRenderer : Component
    {
        public int positionCount;
        public Color startColor = Color.white, endColor = Color.white;
        private readonly List<Vector3> positions = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (positions.Count <= index) positions.Add(Vector3.zero);
            positions[index] = position;
        }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) => Console.Error.WriteLine("animator " + this.name + ": " + name);
    }

    public class Canvas : Behaviour
    {
        /// <summary>No layout runs here, so there is nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material = new Material();
        public float alpha = 1f;
        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>
        /// Sets alpha at once and ignores duration and ignoreTimeScale; Unity fades the graphic
        /// over the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => this.alpha = alpha;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        /// <summary>The method a tap on this button calls, for the console player's press.</summary>
        public MonoBehaviour clickTarget;
        public string clickMethod;
        public Image image => GetComponent<Image>();
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }
}
