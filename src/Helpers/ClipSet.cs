/*
 * Pairs an AudioClip with its Info description for lookups by name.
 */
using UnityEngine;

namespace Template.Helpers
{
    [System.Serializable]
    public class ClipSet : Info
    {
        public AudioClip clip;
    }
}
