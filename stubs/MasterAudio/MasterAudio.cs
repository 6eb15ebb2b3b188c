// Stand-in for MasterAudio (DarkTonic audio middleware): plays nothing; each sound group has one variation that plays until stopped.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        // Every sound group is routed to this bus.
        private const string GroupBus = "SFX";

        private static readonly Dictionary<string, SoundGroupVariation> _variations = new Dictionary<string, SoundGroupVariation>();

        /// <summary>
        /// Group names of every sound played, in order.
        /// </summary>
        public static readonly List<string> PlayedSounds = new List<string>();

        public static bool MixerMuted { get; set; }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f)
        {
            return new PlaySoundResult(Play(sType));
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Play(sType) != null;
        }

        public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans)
        {
            return new PlaySoundResult(Play(sType));
        }

        public static bool PlaySound3DAndForget(string sType, Transform sourceTrans)
        {
            return Play(sType) != null;
        }

        public static List<SoundGroupVariation> GetAllPlayingVariationsInBus(string busName)
        {
            List<SoundGroupVariation> playing = new List<SoundGroupVariation>();
            foreach (SoundGroupVariation variation in _variations.Values)
            {
                if (variation.IsPlaying && variation.BusName == busName)
                {
                    playing.Add(variation);
                }
            }
            return playing;
        }

        // An empty group name plays nothing. Playing a group again restarts its variation.
        private static SoundGroupVariation Play(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return null;
            }

            SoundGroupVariation variation;
            if (!_variations.TryGetValue(groupName, out variation))
            {
                variation = new SoundGroupVariation(GroupBus);
                _variations.Add(groupName, variation);
            }
            variation.Play();
            PlayedSounds.Add(groupName);
            return variation;
        }
    }
}
