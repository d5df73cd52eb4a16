// Stand-in for the Unity engine (not Unity's code): time, input set by the caller, the console,
// the application and screen settings, layers, text assets and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>The real time between fixed steps: the fixed step divided by the time scale.</summary>
        public static float fixedUnscaledDeltaTime => timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime;
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
        internal static void LevelLoaded() => timeSinceLevelLoad = 0f;
        /// <summary>Inside FixedUpdate deltaTime reads the fixed step, as in Unity.</summary>
        internal static void FixedStep(bool inside, float frameDelta) => deltaTime = inside ? fixedDeltaTime : frameDelta;
        internal static void Reset()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            deltaTime = unscaledDeltaTime = time = timeSinceLevelLoad = 0f;
        }
    }

    /// <summary>
    /// The numeric values here run from 0 to 12 in this order, unlike Unity's KeyCode (Space is 32
    /// there), so ints cast to or stored from KeyCode don't match Unity's.
    /// </summary>
    public enum KeyCode { None, Tab, Escape, Space, Alpha1, Alpha2, Alpha3, Alpha4, E, F, Q, LeftShift, LeftAlt }

    /// <summary>Input as the host program or a test sets it: a key or button pressed through the
    /// setters counts as down for the frame that follows.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsPressed = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressed.Add(key);
            if (!down) held.Remove(key);
        }
        public static void SetMouseButton(int button, bool down)
        {
            if (down && buttons.Add(button)) buttonsPressed.Add(button);
            if (!down) buttons.Remove(button);
        }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonsPressed.Contains(button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool anyKeyDown => pressed.Count > 0 || buttonsPressed.Count > 0;

        internal static void Reset()
        {
            held.Clear();
            buttons.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
            EndFrame();
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            buttonsPressed.Clear();
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// A null message throws NullReferenceException here, where Unity logs it as Null.
        /// </summary>
        public static void Log(object message) => Write(message.ToString(), "", LogType.Log);
        public static void LogWarning(object message) => Write(message.ToString(), "", LogType.Warning);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        /// <summary>
        /// Does nothing here; in Unity it pauses the Editor.
        /// </summary>
        public static void Break() { }

        static void Write(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception) Console.Error.WriteLine(condition + "\n" + stackTrace);
            else Console.WriteLine(type == LogType.Warning ? "Warning: " + condition : condition);
            Application.RaiseLog(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static event Action quitting;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>The folder in GAME_DATA_PATH when set, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only raises quitting: unlike Unity, no process exits, so the host must stop itself on
        /// that event.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static FullScreenMode fullScreenMode = FullScreenMode.Windowed;
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// Always reports 1920 x 1080 at 60 Hz, and resolutions always gives the same three, where
        /// Unity reads the real display.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        /// <summary>
        /// preferredRefreshRate is ignored here, unlike Unity.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        public static int antiAliasing;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "PlayerBody", "Alien", "DeadBody", "Elysium", "SpaceElement" };

        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int layer = NameToLayer(n); if (layer >= 0) mask |= 1 << layer; }
            return mask;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}
