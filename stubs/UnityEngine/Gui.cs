// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Immediate-mode GUI without drawing: during the Repaint pass what is drawn is recorded
    /// (LastDrawn), buttons and toggles answer GUI.Click, text fields answer GUI.TypeText.
    /// </summary>
    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin();
        static readonly List<string> clicks = new List<string>();
        static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
        static GUISkin currentSkin;
        static List<string> drawing;
        static bool repaint;
        static int fieldIndex;

        /// <summary>What the panels drew in the last frame: "label: T", "button: T", "toggle: T [x]", "field 0: T", "box: T".</summary>
        public static List<string> LastDrawn { get; private set; } = new List<string>();

        public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }

        /// <summary>The next Button/Toggle with this label drawn in the following frame is pressed.</summary>
        public static void Click(string label) { clicks.Add(label); }

        /// <summary>The index-th text field (drawing order within a frame) returns this text the next time it is drawn.</summary>
        public static void TypeText(int index, string text) { typed[index] = text; }

        internal static void BeginPass(bool isRepaint)
        {
            repaint = isRepaint;
            fieldIndex = 0;
            drawing = new List<string>();
        }

        internal static void EndRepaint()
        {
            LastDrawn = drawing;
            repaint = false;
            drawing = null;
        }

        internal static void EndFrame() { clicks.Clear(); }

        internal static void Reset()
        {
            clicks.Clear();
            typed.Clear();
            currentSkin = null;
            drawing = null;
            repaint = false;
            LastDrawn = new List<string>();
        }

        static void Record(string entry) { if (repaint) drawing.Add(entry); }

        internal static bool DoButton(string text)
        {
            // In this stub buttons answer only during the Repaint pass, from queued GUI.Click
            // labels; in Unity a button reports a click on the mouse-up event and returns false
            // during Repaint.
            if (!repaint) return false;
            Record("button: " + text);
            return clicks.Remove(text);
        }

        internal static bool DoToggle(bool value, string text)
        {
            if (!repaint) return value;
            if (clicks.Remove(text)) value = !value;
            Record("toggle: " + text + (value ? " [x]" : " [ ]"));
            return value;
        }

        internal static string DoField(string text, int maxLength)
        {
            int index = fieldIndex++;
            string input;
            if (typed.TryGetValue(index, out input))
            {
                typed.Remove(index);
                text = maxLength > 0 && input.Length > maxLength ? input.Substring(0, maxLength) : input;
            }
            text = text ?? "";
            Record("field " + index + ": " + text);
            return text;
        }

        internal static void DoLabel(string text) { Record("label: " + text); }
        internal static void DoBox(string text) { if (!string.IsNullOrEmpty(text)) Record("box: " + text); }

        /// <summary>
        /// The rectangle and style are ignored: nothing is hit-tested or drawn. Unity checks the
        /// mouse against the rectangle.
        /// </summary>
        public static bool Button(Rect position, string text) { return DoButton(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(text); }
        public static bool Toggle(Rect position, bool value, string text) { return DoToggle(value, text); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return DoToggle(value, text); }
        public static void Label(Rect position, string text) { DoLabel(text); }
        public static void Label(Rect position, string text, GUIStyle style) { DoLabel(text); }
        public static void Box(Rect position, string text) { DoBox(text); }
        public static void Box(Rect position, string text, GUIStyle style) { DoBox(text); }
        public static string TextField(Rect position, string text) { return DoField(text, -1); }
        public static string TextField(Rect position, string text, int maxLength) { return DoField(text, maxLength); }
        /// <summary>
        /// Empty body: no texture is drawn here, and nothing is recorded in LastDrawn.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void BeginGroup(Rect position) { }
        public static void BeginGroup(Rect position, GUIStyle style) { }
        public static void EndGroup() { }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, text); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToggle(value, text); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel(text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.DoBox(text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoBox(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.DoField(text, -1); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.DoField(text, maxLength); }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    /// <summary>Nothing is laid out, so the last rectangle is always empty.</summary>
    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() { return new Rect(0f, 0f, 0f, 0f); }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public class GUIStyle
    {
        public string name = "";

        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { name = other == null ? "" : other.name; }

        /// <summary>A style named like the skin's ("box").</summary>
        public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
    }

    public class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle { name = "box" };
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle label = new GUIStyle { name = "label" };
    }

    /// <summary>The GUI event being handled by OnGUI.</summary>
    public class Event
    {
        /// <summary>
        /// Unity's Event.current is null outside OnGUI; here it always holds an event, starting as
        /// a Repaint one.
        /// </summary>
        public static Event current { get; internal set; } = new Event { type = EventType.Repaint };

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        keyDown = KeyDown
    }
}
