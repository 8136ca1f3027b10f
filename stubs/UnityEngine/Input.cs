// Stand-in for Unity's Screen and Input (not the engine): a fixed 1080x1920 screen and no input.
using System;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Fixed size here; Unity reports the real screen.
    /// </summary>
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Input
    {
        /// <summary>
        /// Never any touches or keys, unlike Unity.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }
}
