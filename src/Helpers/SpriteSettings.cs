/*
 * Looks up a sprite array by its description among the configured sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Sprite Setups
    /// </summary>
    [System.Serializable]
    public class SpriteSettings
    {
        public List<SpriteArraySet> spriteSets = new List<SpriteArraySet>();


        public Sprite[] ReturnSprites(string description)
        {
            // Exact, case-sensitive match; the first of several sets with the same description
            // wins, and no match returns null.
            SpriteArraySet set = spriteSets.FirstOrDefault(s => s.description == description);
            return set != null ? set.sprites : null;
        }
    }
}
