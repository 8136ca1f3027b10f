// Stand-in for HighlightingSystem's Highlighter component: holds the highlight mode and colours set on it; nothing is rendered.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        public bool occluder;
        public bool seeThrough = true;

        public bool Flashing { get; private set; }
        public bool Constant { get; private set; }
        public Color FlashingColorMin { get; private set; }
        public Color FlashingColorMax { get; private set; }
        public float FlashingFrequency { get; private set; }
        public Color ConstantColor { get; private set; }

        public void FlashingOn(Color color1, Color color2, float freq)
        {
            Flashing = true;
            FlashingColorMin = color1;
            FlashingColorMax = color2;
            FlashingFrequency = freq;
        }

        public void FlashingOff()
        {
            Flashing = false;
        }

        /// <summary>
        /// The time argument is ignored and the change is immediate, whereas HighlightingSystem
        /// fades the constant highlight in or out over that many seconds.
        /// </summary>
        public void ConstantOn(Color color, float time)
        {
            Constant = true;
            ConstantColor = color;
        }

        public void ConstantOff(float time)
        {
            Constant = false;
        }
    }
}
