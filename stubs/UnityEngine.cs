// Stand-in for the Unity engine: only the members the game's scripts call, plus the engine's own
// part (Engine) that example/ and tests/ use to play frames, send focus and press the back key.
// It draws nothing and plays no sound.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>
    /// Has no == override, so an object dropped by LoadScene still compares non-null, unlike in
    /// Unity.
    /// </summary>
    public class Object
    {
        public string name { get; set; }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next Engine.Frame, while Unity runs it inside AddComponent on an
            // active object; SetActive(true) likewise runs nothing here.
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
    }

    public class Camera : Component { }
    public class TextAsset : Object { public string text; }
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("[sound] " + clip?.name); }
    }

    public enum SystemLanguage { English, Korean, Japanese, ChineseSimplified, ChineseTraditional, Thai }
    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }
    public enum KeyCode { Escape }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static string identifier => "com.placeholder.climber";
        /// <summary>
        /// Settable, and Android unless set; in Unity it is read-only and reports the running
        /// player.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "ko": return SystemLanguage.Korean;
                    case "ja": return SystemLanguage.Japanese;
                    case "th": return SystemLanguage.Thai;
                    case "zh": return culture.Name.Contains("Hant") || culture.Parent.Name == "zh-Hant" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.English;
                }
            }
        }

        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>Kept in a JSON file under the user's local application data, one file a program.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "PlayerPrefs", AppDomain.CurrentDomain.FriendlyName + ".json");
        static readonly Dictionary<string, string> prefs = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        /// <summary>
        /// A stored value that is not a number throws here, where Unity gives the default for a key
        /// of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Writes the file on every set; Unity saves on quit or on PlayerPrefs.Save.
        /// </summary>
        public static void SetString(string key, string value) { prefs[key] = value; Save(); }
        public static void DeleteAll() { prefs.Clear(); Save(); }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && Engine.back;
    }

    public static class Resources
    {
        /// <summary>Finds Resources/path.* beside the program; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            Object asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : new AudioClip();
            asset.name = Path.GetFileName(path);
            return asset as T;
        }
    }

    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
        /// <summary>
        /// Throws until Active is set, as PlayGamesPlatform.Activate does; in Unity, Active has a
        /// default platform.
        /// </summary>
        public static SocialPlatforms.ILocalUser localUser => Active.localUser;
    }

    public class WWWForm
    {
        public void AddField(string fieldName, string value) { }
    }

    /// <summary>Only so that the unused CheckReceipt compiles: it reaches no server.</summary>
    public class WWW
    {
        public string error = "no network in the stand-in";
        public string text = "";

        public WWW(string url, WWWForm form) { }
    }

    /// <summary>The engine's own part, for example/ and tests/ only.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static bool back;
        public static bool quit;

        /// <summary>Awake then Start once on each new behaviour of an active object, Update on the
        /// active ones, the Invokes that fall due; then time moves on one frame.</summary>
        public static void Frame()
        {
            // Each frame lasts exactly 1/targetFrameRate, or 1/60 when that is 0 or less, not
            // measured time as in Unity; at 30, deltaTime is about 0.0333.
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            foreach (MonoBehaviour b in Active().Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (MonoBehaviour b in Active().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Active())
                Send(b, "Update");
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                Send(due.behaviour, due.method);
            }
            back = false;
            Time.time += Time.deltaTime;
        }

        /// <summary>The app loses or regains focus.</summary>
        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour b in Active())
                Send(b, "OnApplicationFocus", focus);
        }

        /// <summary>The back key goes down; the next frame sees it.</summary>
        public static void Back() { back = true; }

        static List<MonoBehaviour> Active() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Send(MonoBehaviour b, string method, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text { get; set; } }
    public class Button : Component { }
    public class Image : Component { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        static string active = "Main";

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Drops the objects of the scene before, but those kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string sceneName)
        {
            active = sceneName;
            // Objects go at once; Unity finishes loading a scene on a later frame.
            Engine.objects.RemoveAll(o => !o.kept);
            Engine.invokes.RemoveAll(i => !i.behaviour.gameObject.kept);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { ILocalUser localUser { get; } }
    public interface ILocalUser { void Authenticate(Action<bool> callback); }
}
