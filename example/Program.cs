using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the host's part for the game and no more. It loads scene 0, runs frames at a fixed
// step, takes keys from standard input (one command a line: a KeyCode name taps that key, "hold NAME"
// and "release NAME" for chords, "wait SECONDS" runs that long, "joystick NAME" connects a joystick,
// "axis J A VALUE" sets axis A of joystick J) and after each command prints the text of the labels
// the screen drew, "> " marking the highlighted button, "[...]" a label on the chosen look and "_" a
// button with empty text.
static class Program
{
    static void Main()
    {
        Host.BuildScene = index => { if (index == 0) TitleScene.Build(); };
        SceneManager.LoadScene(0);
        Host.Run(0.1f);
        Print();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                Host.Run(seconds);
            else if ((words[0] == "hold" || words[0] == "release") && words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode chordKey))
            {
                Input.SetKey(chordKey, words[0] == "hold");
                Host.Frame();
            }
            else if (words[0] == "joystick" && words.Length > 1)
            {
                Input.joystickNames = Input.joystickNames.Append(string.Join(" ", words, 1, words.Length - 1)).ToArray();
                Host.Frame();
            }
            else if (words[0] == "axis" && words.Length == 4 && int.TryParse(words[1], out int joystick) && int.TryParse(words[2], out int axis)
                     && float.TryParse(words[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
            {
                Input.SetJoystickAxis(joystick, axis, value);
                Host.Frame();
            }
            else if (words.Length == 1 && Enum.TryParse(words[0], true, out KeyCode key))
            {
                Input.SetKey(key, true);
                Host.Run(0.06f);
                Input.SetKey(key, false);
                Host.Run(0.06f);
            }
            else { Console.WriteLine("? " + line); continue; }
            Print();
        }
        // The engine keeps PlayerPrefs on disk when the program quits.
        PlayerPrefs.Save();
    }

    static void Print()
    {
        var lines = new List<string>();
        Rect last = default;
        foreach (var (rect, text, background) in GUI.labels)
        {
            // The highlight is an empty label drawn 15 pixels around the button just before it.
            bool highlight = text.Length == 0 && lines.Count > 0 && Math.Abs(rect.x - (last.x - 15)) < 0.01f
                             && Math.Abs(rect.y - (last.y - 15)) < 0.01f && Math.Abs(rect.width - (last.width + 30)) < 0.01f;
            if (highlight) lines[lines.Count - 1] = "> " + lines[lines.Count - 1];
            else
            {
                // The chosen look: the bright red background the game gives a selected option.
                string shown = text.Length == 0 ? "_" : text.Replace("\n", " / ");
                lines.Add(background.Equals(new Color(1, 0, 0, 0.9f)) ? "[" + shown + "]" : shown);
                last = rect;
            }
        }
        Console.WriteLine(string.Join(Environment.NewLine, lines));
        Console.WriteLine("----");
    }
}
