/*
 * Stand-in for the Unity engine's services (not the real engine): time, input, screen, camera,
 * sprites and 2D colliders, sound, animator parameters, saved settings, web requests, and the
 * phone's platform calls, which print what they were asked since nothing here renders or plays.
 * Settings: PLAYERPREFS_FILE names the file PlayerPrefs lives in (unset: memory only);
 * WWW_SERVER (e.g. http://127.0.0.1:8765) receives every request, path and query kept (unset:
 * every request fails, as with no network).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.now;
        public static float deltaTime => Engine.deltaTime;
    }

    public enum KeyCode
    {
        Mouse0 = 323,
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        /// <summary>
        /// Only Mouse0 and button 0 are modelled, so every other key and button reads false here,
        /// where Unity reports the keyboard and the other mouse buttons.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && Engine.mouseUp;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && Engine.mouseUp;
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
    }

    // A portrait phone screen with no notch.
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Takes the first Camera found, whatever its tag. Unity's Camera.main returns only an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => (Camera)FindObjectOfType(typeof(Camera));

        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position +
            new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        /// <summary>
        /// The z of the result is always 0 here, whereas Unity gives the point's distance in world
        /// units from the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
            (p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f, (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, 0);
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            return new Sprite
            {
                name = texture.name,
                bounds = new Bounds { size = size, center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y) },
            };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    // A box collider the size of the sprite on its object, scaled with the object.
    public class Collider2D : Behaviour
    {
        internal bool Contains(Vector2 p)
        {
            Bounds b = GetComponent<SpriteRenderer>().sprite.bounds;
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + new Vector3(b.center.x * s.x, b.center.y * s.y);
            return Math.Abs(p.x - c.x) <= Math.Abs(b.size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(b.size.y * s.y) / 2;
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point) =>
            Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.enabled && c.Contains(point));
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // Plays nothing: it is playing for the clip's length, or until stopped when it loops.
    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length);

        public void Play()
        {
            startTime = Time.time;
            playing = true;
        }

        public void Stop() => playing = false;
    }

    // Keeps its parameters; there are no animations here.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
                    {
                        foreach (string[] kv in File.ReadAllLines(FilePath).Select(l => l.Split('=')).Where(kv => kv.Length == 2))
                        {
                            values[kv[0]] = int.Parse(kv[1]);
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Values reach the file only when Save is called. Unity also writes them when the
        /// application quits, so anything set after the last Save is lost here.
        /// </summary>
        public static void Save()
        {
            if (!string.IsNullOrEmpty(FilePath))
            {
                File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value));
            }
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        byte[] data = new byte[0];
        string failure;
        volatile bool done;

        public WWW(string url)
        {
            string server = Environment.GetEnvironmentVariable("WWW_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                failure = "Cannot resolve destination host";
                done = true;
                return;
            }
            string target = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage reply = await client.GetAsync(target);
                    data = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode)
                    {
                        failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
        }

        public bool isDone => done;
        public string error => done ? failure : null;
        public string text => done ? Encoding.UTF8.GetString(data) : string.Empty;

        // Width and height come from the PNG header.
        public Texture2D texture => new Texture2D(BigEndian(16), BigEndian(20));

        int BigEndian(int at) => data.Length < at + 4 ? 0 : data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// Fixed to Android, whatever system the stub runs on. Unity reports the platform that is
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>
        /// A folder under the system temp path, created on each read, stands in for the app's
        /// per-device data folder.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-data")).FullName;

        public static void OpenURL(string url) => Console.WriteLine("open: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    // No renderer: the capture is a blank 1x1 PNG.
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename),
            Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
    }

    public enum AndroidActivityIndicatorStyle
    {
        Small = 2,
    }

    public static class Handheld
    {
        /// <summary>
        /// These three do nothing here. On a device, Unity shows and hides the system activity
        /// spinner.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }
}
