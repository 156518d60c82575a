/*
 * Serializable audio configuration: on/off switches, volumes from 0 to 1, fade duration, and three
 * lists of described clips for effects, music and ambient sound. The lookup methods find clips by
 * exact description, by substring, at random or by index, and return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    [System.Serializable]
    public class SoundSettings
    {
        /// <summary>
        /// AudioManager also uses this flag for ambient and UI sounds.
        /// </summary>
        public bool effectsOn = true;               // enable will be crucial for all effects
        public bool musicOn = true;                 // for music
        [Range(0f, 1f)] public float effectsVolume = 1f;    // for SFX
        [Range(0f, 1f)] public float uiVolume = 1f;        // for UI sfx
        [Range(0f, 1f)] public float musicVolume = 1f;      // for music
        [Range(0f, 1f)] public float ambientVolume = 1f;    // for ambient
        public string defaultClickSfx = "click";    // default sfx for click
        public bool autoStartMusic;               // auto starting music on startup
        /// <summary>
        /// Seconds for each half of a music swap; a swap takes twice this long in total.
        /// </summary>
        public float fadeDuration;           // when fade used duration

        public List<ClipSet> effectClips = new List<ClipSet>();    // for SFX
        public List<ClipSet> musicClips = new List<ClipSet>();     // for music
        public List<ClipSet> ambientClips = new List<ClipSet>();   // for ambient

        /// <summary>
        /// Exact match on description; the first of any duplicates wins, and null is returned when
        /// none matches.
        /// </summary>
        public Info ReturnEffectClip(string description)
        {
            return effectClips.FirstOrDefault(set => set.description == description);
        }

        public List<ClipSet> ReturnEffectClipsContains(string description)
        {
            // Substring match that returns every effect whose description contains the text, in
            // list order.
            return effectClips.Where(set => set.description.Contains(description)).ToList();
        }

        public AudioClip ReturnRandomClip(List<ClipSet> clipList)
        {
            if (!clipList.Any())
            {
                return null;
            }
            // The integer Random.Range excludes its upper bound, so with 3 clips the index is 0, 1
            // or 2.
            return clipList[Random.Range(0, clipList.Count)].clip;
        }

        public AudioClip ReturnMusicClipByIndex(int index = 0)
        {
            // Indexes past the end return null rather than throwing.
            if (index >= musicClips.Count)
            {
                return null;
            }
            return musicClips[index].clip;
        }

        public AudioClip ReturnMusicClip(string description)
        {
            // The warnings tell apart an empty name and a name with no matching entry; both return
            // null.
            if (!Tools.IsNullOrEmpty(description))
            {
                ClipSet desired = musicClips.FirstOrDefault(item => item.description == description);
                if (desired != null)
                {
                    return desired.clip;
                }
                else
                {
                    Debug.LogWarning("Missing Music AudioClip: " + description);
                }
                return null;
            }
            else
            {
                Debug.LogWarning("Missing Music ClipSet: " + description);
                return null;
            }
        }

        public AudioClip ReturnAmbientClip(string description)
        {
            if (!Tools.IsNullOrEmpty(description))
            {
                ClipSet desired = ambientClips.FirstOrDefault(item => item.description == description);
                if (desired != null)
                {
                    return desired.clip;
                }
                else
                {
                    Debug.LogWarning("Missing Ambient AudioClip: " + description);
                }
                return null;
            }
            else
            {
                Debug.LogWarning("Missing Ambient ClipSet: " + description);
                return null;
            }
        }
    }
}
