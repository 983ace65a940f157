// A plain stand-in for the Unity engine (no Unity here): the immediate-mode GUI draws nothing but
// keeps what the last OnGUI pass drew, so a host can show the screen as text; the screen, quality
// settings and PlayerPrefs (kept in a file whose place is a setting).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum EventType { Repaint }

    /// <summary>The event an OnGUI pass handles: the stand-in runs one pass a frame, the repaint.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type => EventType.Repaint;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public RectOffset border = new RectOffset(), padding = new RectOffset();
        public bool wordWrap;
    }

    public static class GUI
    {
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static int depth;
        /// <summary>The text, place and background colour of each label drawn in the last OnGUI pass, in drawing order.</summary>
        public static readonly List<(Rect rect, string text, Color background)> labels = new List<(Rect, string, Color)>();
        /// <summary>The textures drawn in the last OnGUI pass, with their places.</summary>
        public static readonly List<(Rect rect, Texture texture)> textures = new List<(Rect, Texture)>();

        internal static void Reset() { labels.Clear(); textures.Clear(); }

        public static void Label(Rect position, string text) => labels.Add((position, text, backgroundColor));
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add((position, text, backgroundColor));
        // The game draws boxes only as the screen's fade overlay, which has no text.
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) => textures.Add((position, image));
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => textures.Add((position, image));
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => textures.Add((position, image));
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class QualitySettings
    {
        public static readonly string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        // As the engine does, the level last set is kept with the PlayerPrefs under a key of the
        // engine's own and read back at the next start.
        const string key = "UnityGraphicsQuality";
        internal static int? level;
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level ??= PlayerPrefs.GetInt(key, names.Length - 1);
        public static void SetQualityLevel(int index) => PlayerPrefs.SetInt(key, (level = Mathf.Clamp(index, 0, names.Length - 1)).Value);
        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(GetQualityLevel() + 1);
        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(GetQualityLevel() - 1);
    }

    public static class Cursor { public static bool visible { get; set; } = true; }
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color fogColor { get; set; }
    }
    public static class GL { public static bool invertCulling { get; set; } }
    public static class ScreenCapture { public static void CaptureScreenshot(string filename) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityStandIn", "PlayerPrefs.txt");

        /// <summary>Where Save keeps the prefs; setting it reads them from there.</summary>
        public static string FilePath { get { return path; } set { path = value; values = null; } }

        static Dictionary<string, string> All()
        {
            if (values != null) return values;
            values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            return values;
        }

        public static int GetInt(string key, int defaultValue = 0) => All().TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => All().TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static void SetInt(string key, int value) => All()[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => All()[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static void DeleteAll() => All().Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, All().Select(kv => kv.Key + "\t" + kv.Value));
        }
    }
}
