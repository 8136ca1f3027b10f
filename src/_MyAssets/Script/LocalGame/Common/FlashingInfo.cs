/*
 * Serializable, so Unity shows and saves it inside component fields.
 */
using System;
using UnityEngine;

namespace Common
{
    [Serializable]
    public struct FlashingInfo
    {
        public Color FlashingColor1;
        public Color FlashingColor2;
        public float FlashingFrequency;
    }
}
