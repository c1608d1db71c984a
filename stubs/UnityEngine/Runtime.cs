// Stand-in for Unity (UnityEngine): time, input, camera, screen, application, debug, resources, audio,
// 2D colliders and scene loading, only what the game and the host call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = time = unscaledTime = 0;
            frameCount = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input of the current frame; the host (or a test) sets it before each frame step.</summary>
    public static class Input
    {
        private static Touch[] touchList = new Touch[0];
        private static bool mouseDown, mouseUp;

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 can ever report true here; Unity also reports other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        /// <summary>Sets the touches seen during the next frame.</summary>
        public static void SetTouches(params Touch[] list) => touchList = list ?? new Touch[0];
        /// <summary>Sets the mouse button state and position seen during the next frame.</summary>
        public static void SetMouse(Vector2 position, bool down, bool up)
        {
            mousePosition = position;
            mouseDown = down;
            mouseUp = up;
        }

        internal static void EndFrame()
        {
            touchList = new Touch[0];
            mouseDown = mouseUp = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080×1920 in this stub; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>An orthographic camera of size 5 centred on (0, 0) over a 1080x1920 screen.</summary>
    public class Camera
    {
        private static readonly Camera mainCamera = new Camera();
        public static Camera main => mainCamera;
        /// <summary>
        /// Always 5 and read-only here; Unity's orthographicSize can be set per camera.
        /// </summary>
        public float orthographicSize => 5f;
        private float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        /// <summary>
        /// Both conversions ignore the camera's transform and the input z and always return z = 0,
        /// while Unity uses the camera's position and keeps depth. At 192 pixels per unit (1920 /
        /// 10), screen (540, 960) maps to world (0, 0).
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit, (p.y - Screen.height / 2f) / PixelsPerUnit, 0);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x * PixelsPerUnit + Screen.width / 2f, p.y * PixelsPerUnit + Screen.height / 2f, 0);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string streamingAssetsPath => Path.Combine(Resources.AssetsRoot, "StreamingAssets");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only prints the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("[open url] " + url);
        public static void CaptureScreenshot(string filename)
        {
            // Nothing is drawn: a blank 1x1 placeholder PNG stands in for the capture.
            string path = Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNoAAAAggCBd81ytgAAAABJRU5ErkJggg=="));
            Engine.Print("[screenshot] " + path);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed string, not the device's model as in Unity.
        /// </summary>
        public static string deviceModel => "Console host";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("[log] " + message);
        public static void LogWarning(object message) => Engine.Print("[warning] " + message);
        public static void LogError(object message) => Engine.Print("[error] " + message);
    }

    // ---- assets -----------------------------------------------------------------------------
    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Loads from Assets/Resources beside the program: PNG sprites, WAV clips and the host's prefab templates.</summary>
    public static class Resources
    {
        public static string AssetsRoot = Path.Combine(AppContext.BaseDirectory, "Assets");
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() => cache.Clear();

        private static string Root => Path.Combine(AssetsRoot, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(GameObject) == typeof(T) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                var template = Engine.Template(path);
                if (template == null) return null;
                return typeof(T) == typeof(GameObject) ? template as T : template.GetComponent(typeof(T)) as T;
            }
            return Load(path) as T;
        }

        /// <summary>
        /// Only .png files load here, plus Prefab/ paths from the host's templates; a .wav or any
        /// other asset gives null, while Unity's Resources.Load returns any asset type. Sprites get
        /// only the size from the PNG header and no pixels.
        /// </summary>
        public static Object Load(string path)
        {
            if (path.StartsWith("Prefab/")) return Engine.Template(path);
            string file = Path.Combine(Root, path);
            if (File.Exists(file + ".png")) return Asset(file + ".png");
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path.TrimEnd('/'));
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir)
                .Where(f => f.EndsWith(".png") || f.EndsWith(".wav"))
                .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .Select(Asset)
                .ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path).OfType<T>().ToArray();

        private static Object Asset(string file)
        {
            if (cache.TryGetValue(file, out var found)) return found;
            Object asset;
            byte[] head = new byte[64];
            using (var s = File.OpenRead(file)) s.Read(head, 0, head.Length);
            string name = Path.GetFileNameWithoutExtension(file);
            if (file.EndsWith(".png"))
            {
                var tex = new Texture2D { width = BigEndian(head, 16), height = BigEndian(head, 20), name = name };
                asset = new Sprite { texture = tex, name = name };
            }
            else
            {
                var bytes = File.ReadAllBytes(file);
                int byteRate = BitConverter.ToInt32(bytes, 28);
                int data = IndexOf(bytes, "data");
                int size = data >= 0 ? BitConverter.ToInt32(bytes, data + 4) : 0;
                asset = new AudioClip { length = byteRate > 0 ? (float)size / byteRate : 0, name = name };
            }
            cache[file] = asset;
            return asset;
        }

        private static int BigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

        private static int IndexOf(byte[] bytes, string tag)
        {
            for (int i = 12; i + 8 <= bytes.Length; i++)
                if (bytes[i] == tag[0] && bytes[i + 1] == tag[1] && bytes[i + 2] == tag[2] && bytes[i + 3] == tag[3]) return i;
            return -1;
        }
    }

    // ---- audio ------------------------------------------------------------------------------
    public class AudioListener : Behaviour { }

    /// <summary>Plays nothing: records each play (clip and volume) in the engine log.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [NonSerialized] private float playingUntil = -1f;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool isPlaying => Time.unscaledTime < playingUntil;

        public void Play()
        {
            if (clip == null) return;
            playingUntil = loop ? float.MaxValue : Time.unscaledTime + clip.length;
            Engine.Print("[sound] " + (loop ? "bgm " : "") + clip.name + " vol " + volume.ToString("0.0"));
        }

        public void Stop() => playingUntil = -1f;

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null) return;
            playingUntil = Math.Max(playingUntil, Time.unscaledTime + oneShot.length);
            Engine.Print("[sound] " + oneShot.name + " vol " + volume.ToString("0.0"));
        }
    }

    // ---- 2D physics ---------------------------------------------------------------------------
    /// <summary>A circle trigger: when two active colliders begin to overlap, both objects get OnTriggerEnter2D.</summary>
    public class Collider2D : Behaviour
    {
        public float radius = 0.5f;
        internal Vector2 Center => transform.position;
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point) => Engine.OverlapPoint(point);
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class TrailRenderer : Renderer { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal float progressValue;
        public float progress => progressValue;
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Progress rises to 0.9 over about 1.5 s and waits there until allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            Engine.loads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Rendering { }
namespace UnityEngine.EventSystems { }
