// Stand-in for TextMeshPro (not the engine or the package): text components and the input field as plain holders.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public float fontSize { get; set; } = 36f;

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public void SetText(string sourceText) { text = sourceText; }

        public void SetText(string sourceText, float arg0)
        {
            text = Regex.Replace(sourceText, @"\{0(?::(\d))?\}", m => arg0.ToString("F" + (m.Groups[1].Success ? m.Groups[1].Value : "0"), CultureInfo.InvariantCulture));
        }

        public Vector2 GetPreferredValues(string text)
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            // Size is estimated as half the font size per character of the longest line and 1.2
            // times the font size per line, where TextMeshPro measures real glyph metrics.
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize * 1.2f);
        }

        public Bounds bounds { get { return new Bounds(Vector3.zero, GetPreferredValues(text)); } }

        /// <summary>
        /// Does nothing here.
        /// </summary>
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public TouchScreenKeyboardType keyboardType { get; set; }

        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? "";
                if (v != _text)
                {
                    _text = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }
}
