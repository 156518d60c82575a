using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Described set of sprites
    /// </summary>
    [System.Serializable]
    public class SpriteArraySet
    {
        public string description;
        public Sprite[] sprites;
    }
}
