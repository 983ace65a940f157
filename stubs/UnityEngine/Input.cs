// A plain stand-in for the Unity engine (no Unity here): input fed by the host (keys held, joystick
// names and axes), read per frame; the named axes come from ProjectSettings/InputManager.asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static readonly Dictionary<(int joy, int axis), float> joyAxes = new Dictionary<(int, int), float>();
        static List<Dictionary<string, string>> axes;

        /// <summary>Names of the connected joysticks, set by the host.</summary>
        public static string[] joystickNames = new string[0];

        /// <summary>Holds or releases a key; it is seen from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        /// <summary>Sets an axis (0 = X, 1 = Y) of joystick 1 to 4.</summary>
        public static void SetJoystickAxis(int joystick, int axis, float value) { joyAxes[(joystick, axis)] = value; }

        internal static void NewFrame() { before = now; now = new HashSet<KeyCode>(held); }
        internal static void Reset() { held.Clear(); now.Clear(); before.Clear(); joyAxes.Clear(); joystickNames = new string[0]; }

        static bool In(HashSet<KeyCode> set, KeyCode k)
        {
            if (set.Contains(k)) return true;
            int b = (int)k - (int)KeyCode.JoystickButton0;
            return b >= 0 && b < 20 && Enumerable.Range(1, 4).Any(j => set.Contains(KeyCode.JoystickButton0 + 20 * j + b));
        }
        public static bool GetKey(KeyCode key) => In(now, key);
        public static bool GetKeyDown(KeyCode key) => In(now, key) && !In(before, key);
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        /// <summary>
        /// GetAxis returns the raw value in this stub, with no smoothing from the axis's gravity
        /// and sensitivity settings, unlike Unity, where keyboard axes ramp gradually toward -1, 0
        /// or 1.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            var entries = Axes().Where(a => a["m_Name"] == axisName).ToArray();
            if (entries.Length == 0) throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            float best = 0;
            foreach (var a in entries)
            {
                float v;
                // Only joystick axes (type 2) read an axis value in this stub, and every other
                // type is read from its button names. A mouse-movement axis (type 1) therefore
                // gives 0 here unless buttons are named for it, while Unity reads the mouse delta.
                if (a["type"] == "2")
                {
                    int axis = int.Parse(a["axis"]), joy = int.Parse(a["joyNum"]);
                    v = Enumerable.Range(1, 4).Where(j => joy == 0 || j == joy)
                                  .Select(j => joyAxes.TryGetValue((j, axis), out float f) ? f : 0).OrderBy(f => -Math.Abs(f)).First();
                    if (Math.Abs(v) < float.Parse(a["dead"], System.Globalization.CultureInfo.InvariantCulture)) v = 0;
                }
                else v = (Button(a["positiveButton"]) || Button(a["altPositiveButton"]) ? 1 : 0)
                       - (Button(a["negativeButton"]) || Button(a["altNegativeButton"]) ? 1 : 0);
                if (a["invert"] == "1") v = -v;
                if (Math.Abs(v) > Math.Abs(best)) best = v;
            }
            return best;
        }

        // The settings file names keys as the engine does: "left", "a", "return", "joystick 1 button 0".
        static bool Button(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            if (n == "left" || n == "right" || n == "up" || n == "down") n += "arrow";
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
                if (string.Equals(k.ToString(), n, StringComparison.OrdinalIgnoreCase)) return GetKey(k);
            return false;
        }

        static List<Dictionary<string, string>> Axes()
        {
            if (axes != null) return axes;
            axes = new List<Dictionary<string, string>>();
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "InputManager.asset");
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("- ")) { axes.Add(new Dictionary<string, string>()); line = line.Substring(2); }
                int colon = line.IndexOf(':');
                if (axes.Count > 0 && colon > 0) axes[axes.Count - 1][line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
            }
            return axes;
        }
    }
}
