// Stand-in for the Unity engine (see Engine.cs): Input, from the terminal's keyboard or, in tests, from Press.
// A terminal tells no key release: a key counts as released in the frame after its press, and an arrow
// holds its axis a short while after each press.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum KeyCode { None, Space, T, Return, Escape, Backspace, Tab, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        public const float arrowHold = 0.5f;
        internal static TMP_InputField focused;
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, float> lastPress = new Dictionary<KeyCode, float>();

        // a key press; a character edits the shown input field that has the keyboard
        public static void Press(KeyCode key, char character = '\0')
        {
            pressed.Add(key);
            lastPress[key] = Time.time;
            if (focused == null || !focused.gameObject.activeInHierarchy) return;
            if (key == KeyCode.Backspace && focused.text.Length > 0) focused.text = focused.text[..^1];
            else if (!char.IsControl(character) && character != '\0') focused.text += character;
        }

        public static void Type(string text)
        {
            foreach (char character in text) Press(KeyCode.None, character);
        }

        internal static void Clear()
        {
            lastPress.Clear();
            pressed.Clear();
            focused = null;
        }

        internal static void NextFrame()
        {
            released = pressed;
            pressed = new HashSet<KeyCode>();
        }

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
            ? Held(KeyCode.RightArrow) - Held(KeyCode.LeftArrow)
            : Held(KeyCode.UpArrow) - Held(KeyCode.DownArrow);

        private static float Held(KeyCode key) => lastPress.TryGetValue(key, out float time) && Time.time - time < arrowHold ? 1f : 0f;

        // Tab clicks the Button that is shown (a terminal has no mouse)
        internal static void ReadTerminal()
        {
            while (!Console.IsInputRedirected && Console.KeyAvailable)
            {
                ConsoleKeyInfo info = Console.ReadKey(true);
                string name = info.Key switch { ConsoleKey.Enter => "Return", ConsoleKey.Spacebar => "Space", _ => info.Key.ToString() };
                Press(Enum.TryParse(name, out KeyCode key) ? key : KeyCode.None, info.KeyChar);
                if (key == KeyCode.Tab)
                    Host.scene.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null)?.onClick.Invoke();
            }
        }
    }
}
