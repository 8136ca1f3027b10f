// Stand-in for DarkTonic's MasterAudio: no audio is made; it holds which sound groups are playing (and on which transform) and which buses are muted.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        private static readonly List<KeyValuePair<string, Transform>> _playing = new List<KeyValuePair<string, Transform>>();
        private static readonly HashSet<string> _mutedBuses = new HashSet<string>();

        /// <summary>
        /// Every call succeeds, even for an unknown group, and a sound stays listed until a Stop
        /// call removes it, whereas MasterAudio's sounds end with their clip.
        /// </summary>
        private static bool Play(string sType, Transform sourceTrans)
        {
            KeyValuePair<string, Transform> sound = new KeyValuePair<string, Transform>(sType, sourceTrans);
            if (!_playing.Contains(sound))
            {
                _playing.Add(sound);
            }
            return true;
        }

        public static bool PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, null);
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, null);
        }

        /// <summary>
        /// The position is dropped, so the sound is stored with a null transform and
        /// StopAllSoundsOfTransform never removes it.
        /// </summary>
        public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, null);
        }

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, sourceTrans);
        }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType, sourceTrans);
        }

        public static void StopAllOfSound(string sType)
        {
            _playing.RemoveAll(sound => sound.Key == sType);
        }

        public static void StopAllSoundsOfTransform(Transform sourceTrans)
        {
            _playing.RemoveAll(sound => sound.Value == sourceTrans);
        }

        public static void MuteBus(string busName)
        {
            _mutedBuses.Add(busName);
        }

        public static void UnmuteBus(string busName, bool shouldCheckMuteStatus = true)
        {
            _mutedBuses.Remove(busName);
        }
    }
}
