/*
 * Holds the six control schemes as static objects that callers pick by their index in
 * ControlSchemes, then read a slot by LKKeys value or as an axis. A joystick scheme steers and
 * moves through menus by axis, and a keyboard scheme builds each axis from a pair of keys. Load
 * overwrites each scheme's nine slots and the four universal keys from PlayerPrefs, falling back
 * to bindings captured when the type was first initialised. Save writes those same keys, so a
 * rebinding lasts only if Save runs and PlayerPrefs is written to disk later.
 */
using System;
using System.Linq;
using UnityEngine;

// The game's input layer: six control schemes (two keyboards, four joysticks) that the menus and the
// karts read, that Edit Controls rebinds and that PlayerPrefs keeps, and the universal pause and back
// keys.
public static class LKInput
{
    // Each value is its scheme's index in ControlSchemes.
    public enum ControlType : byte { Keyboard1, Keyboard2, Joystick1, Joystick2, Joystick3, Joystick4, Touchscreen }

    // The action slots, in the order of the Edit Controls rows and of ControlScheme.Reset.
    public enum LKKeys : byte { Accelerate, Brake, Left, Right, ItemForward, ItemBack, Drift, UseItem, LookBehind }

    /// <summary>
    /// Slots 0 to 8 are the LKKeys values, and the named getters read the same array by fixed
    /// index, so up and down are the ItemForward and ItemBack slots.
    /// </summary>
    public class ControlScheme
    {
        public string name;
        public ControlType type;
        public bool joystick;
        KeyCode[] keys;

        public ControlScheme(string name, ControlType type, params KeyCode[] keys)
        {
            this.name = name;
            this.type = type;
            // Joystick1 to Joystick4 are the values 2 to 5, so only those four types read the
            // engine's analog axes, and the keyboards read pairs of keys.
            joystick = type >= ControlType.Joystick1 && type <= ControlType.Joystick4;
            Reset(keys);
        }

        public KeyCode this[int slot] { get { return keys[slot]; } set { keys[slot] = value; } }
        public KeyCode accelerate { get { return keys[0]; } }
        public KeyCode decelerate { get { return keys[1]; } }
        public KeyCode left { get { return keys[2]; } }
        public KeyCode right { get { return keys[3]; } }
        public KeyCode up { get { return keys[4]; } }
        public KeyCode down { get { return keys[5]; } }
        public KeyCode drift { get { return keys[6]; } }
        public KeyCode item { get { return keys[7]; } }
        public KeyCode lookbehind { get { return keys[8]; } }

        /// <summary>
        /// Clone gives the scheme its own array, so rebinding through the indexer never changes the
        /// caller's array. A slot past the given array's length throws.
        /// </summary>
        public void Reset(params KeyCode[] nineKeys) { keys = (KeyCode[])nineKeys.Clone(); }
        public string ToString(int slot) { return keys[slot].ToString().ToUpper(); }

        /// <summary>
        /// Gives +1, −1, or 0 when both keys or neither are held. For example, Right and Left held
        /// together give 0.
        /// </summary>
        static float Pair(bool plus, bool minus) { return (plus ? 1 : 0) - (minus ? 1 : 0); }

        public float GetThrottleAxis()
        {
            // Even a joystick scheme reads its throttle as a button pair, buttons 0 and 1 by
            // default, not as an axis.
            if (type == ControlType.Touchscreen) return Pair(TouchControls.btn_accel, TouchControls.btn_decel);
            return Pair(Input.GetKey(accelerate), Input.GetKey(decelerate));
        }

        public float GetHorizontalAxis()
        {
            if (type == ControlType.Touchscreen) return Pair(TouchControls.btn_right, TouchControls.btn_left);
            // The axis name comes from the enum name, so Joystick2 reads "Joystick2 Horizontal".
            // Unity's input manager must define an axis of that name.
            if (joystick) return Input.GetAxisRaw(type + " Horizontal");
            return Pair(Input.GetKey(right), Input.GetKey(left));
        }

        public float GetVerticalAxis()
        {
            if (type == ControlType.Touchscreen) return Pair(TouchControls.btn_up, TouchControls.btn_down);
            if (joystick) return Input.GetAxisRaw(type + " Vertical");
            return Pair(Input.GetKey(up), Input.GetKey(down));
        }
    }

    /// <summary>
    /// Keyboard 1 binds W and S both to accelerate and brake and to the up and down slots. Keyboard
    /// 2 does the same with the arrow keys.
    /// </summary>
    public static readonly ControlScheme Keyboard1 = new ControlScheme("Keyboard 1", ControlType.Keyboard1,
        KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S, KeyCode.Space, KeyCode.LeftShift, KeyCode.Q);
    public static readonly ControlScheme Keyboard2 = new ControlScheme("Keyboard 2", ControlType.Keyboard2,
        KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.RightShift, KeyCode.RightControl);
    public static readonly ControlScheme Joystick1 = JoystickScheme(1);
    public static readonly ControlScheme Joystick2 = JoystickScheme(2);
    public static readonly ControlScheme Joystick3 = JoystickScheme(3);
    public static readonly ControlScheme Joystick4 = JoystickScheme(4);
    /// <summary>
    /// This order must follow the ControlType values, because the byte scheme arguments and the
    /// PlayerPrefs key numbers are indexes into this array.
    /// </summary>
    public static readonly ControlScheme[] ControlSchemes = { Keyboard1, Keyboard2, Joystick1, Joystick2, Joystick3, Joystick4 };

    public static KeyCode Pause = KeyCode.Escape, PauseAlt = KeyCode.JoystickButton7, Back = KeyCode.Backspace, BackAlt = KeyCode.JoystickButton1;

    // The bindings Load falls back to when nothing is saved.
    static readonly KeyCode[][] defaults = Array.ConvertAll(ControlSchemes, s => Enumerable.Range(0, 9).Select(slot => s[slot]).ToArray());
    /// <summary>
    /// Static initialisers run in the order they are written. So this array, like defaults,
    /// captures Escape, JoystickButton7, Backspace and JoystickButton1 before any Load can change
    /// the fields.
    /// </summary>
    static readonly KeyCode[] universalDefaults = { Pause, PauseAlt, Back, BackAlt };

    static ControlScheme JoystickScheme(int n)
    {
        // With n = 1 the cast gives value 2, Joystick1. The steering and menu slots stay None
        // because joysticks use axes for them. Buttons 5, 4 and 3 are drift, item and look behind.
        return new ControlScheme("Joystick " + n, (ControlType)(n + 1), JoystickButton(n, 0), JoystickButton(n, 1),
            KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, JoystickButton(n, 5), JoystickButton(n, 4), JoystickButton(n, 3));
    }

    // Button b of joystick n; n = 0 means any joystick.
    static KeyCode JoystickButton(int n, int b)
    {
        // Builds an enum name: n = 2 and b = 5 give "Joystick2Button5". Enum.Parse throws when
        // KeyCode has no member of that name, so b must stay within the buttons KeyCode names.
        return (KeyCode)Enum.Parse(typeof(KeyCode), "Joystick" + (n == 0 ? string.Empty : n.ToString()) + "Button" + b);
    }

    public static bool GetKey(byte scheme, LKKeys key)
    {
        // scheme is an index into ControlSchemes, 0 to 5.
        return Input.GetKey(ControlSchemes[scheme][(int)key]);
    }

    public static bool GetItemButtonSpecial(byte scheme)
    {
        if (ControlSchemes[scheme].type == ControlType.Touchscreen) return TouchControls.btn_item;
        return Input.GetKey(ControlSchemes[scheme].item);
    }

    // The key pressed down this frame, None if none.
    public static KeyCode GetAnyKey()
    {
        // Enum.GetValues lists keys in value order, so when several keys go down in the same
        // frame, the lowest KeyCode wins.
        foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
            if (k != KeyCode.None && Input.GetKeyDown(k)) return k;
        return KeyCode.None;
    }

    // The button of joystick n pressed down this frame (n = 0: any joystick), None if none.
    public static KeyCode GetJoystickButton(int n)
    {
        // Buttons are tried from 0 to 19, so the lowest-numbered button pressed this frame wins.
        for (int b = 0; b < 20; b++)
            if (Input.GetKeyDown(JoystickButton(n, b))) return JoystickButton(n, b);
        return KeyCode.None;
    }

    public static void Save()
    {
        // Scheme 1, slot 6 is stored as "LK8IN1_6".
        for (int s = 0; s < ControlSchemes.Length; s++)
            for (int slot = 0; slot < 9; slot++)
                PlayerPrefs.SetInt("LK8IN" + s + "_" + slot, (int)ControlSchemes[s][slot]);
        PlayerPrefs.SetInt("LK8INpause", (int)Pause);
        PlayerPrefs.SetInt("LK8INpauseAlt", (int)PauseAlt);
        PlayerPrefs.SetInt("LK8INback", (int)Back);
        PlayerPrefs.SetInt("LK8INbackAlt", (int)BackAlt);
    }

    public static void Load()
    {
        // An absent key yields the captured default, so a first start gets the built-in bindings.
        // Stored integers are cast back to KeyCode as they are.
        for (int s = 0; s < ControlSchemes.Length; s++)
            for (int slot = 0; slot < 9; slot++)
                ControlSchemes[s][slot] = (KeyCode)PlayerPrefs.GetInt("LK8IN" + s + "_" + slot, (int)defaults[s][slot]);
        Pause = (KeyCode)PlayerPrefs.GetInt("LK8INpause", (int)universalDefaults[0]);
        PauseAlt = (KeyCode)PlayerPrefs.GetInt("LK8INpauseAlt", (int)universalDefaults[1]);
        Back = (KeyCode)PlayerPrefs.GetInt("LK8INback", (int)universalDefaults[2]);
        BackAlt = (KeyCode)PlayerPrefs.GetInt("LK8INbackAlt", (int)universalDefaults[3]);
    }
}
