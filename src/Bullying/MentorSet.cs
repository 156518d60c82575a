/*
 * Serializable data for one mentor: the name used for lookup, localization keys for its texts, and
 * two sprites.
 */
using System;
using UnityEngine;

namespace Template.Bullying
{
    [Serializable] public class MentorSet
    {
        public string name;
        public string nameLocaleKey;
        public string descriptionLocaleKey;
        public string welcomeLocaleKey;
        public Sprite fullSprite;
        public Sprite dialogueSprite;
    }
}
