/*
 * Small serializable records that pair a string or id with a value, plus list wrappers that look
 * an entry up by its string. Each lookup returns the first entry whose string matches, or null
 * when none does, so a duplicate name shadows the later entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    public class HelperClasses 
    {

    }
    [System.Serializable]
    public class SpriteSet
    {
        public string description;
        public Sprite sprite;
        public SpriteSet()
        {

        }
    }
    [System.Serializable]
    public class SpriteSetList
    {
        public List<SpriteSet> spriteSets = new List<SpriteSet>();
        public SpriteSet ReturnSpriteSet(string description)
        {
            // string == compares ordinally and handles null, so a null argument matches an entry
            // whose description is null.
            return spriteSets.FirstOrDefault(item => item.description == description);
        }
    }
    [System.Serializable]
    public class BoolSet
    {
        public string name;
        public bool value;
        public BoolSet()
        {

        }
        public BoolSet(string name, bool value)
        {
            this.name = name;
            this.value = value;
        }
    }
    [System.Serializable]
    public class BoolSetList
    {
        public List<BoolSet> boolSets = new List<BoolSet>();
        public BoolSet ReturnBoolSet(string name)
        {
            // Same first-match lookup, by name.
            return boolSets.FirstOrDefault(item => item.name == name);
        }
    }
    [System.Serializable]
    public class IDStringSet
    {
        public int id;
        public string txt;
        public IDStringSet()
        {

        }
    }
    [System.Serializable]
    public class StringSet
    {
        public string description;
        public string value;
        public StringSet()
        {

        }
    }
    [System.Serializable]
    public class StringSets
    {
        public string description;
        public List<StringSet> sets = new List<StringSet>();
        public StringSet ReturnStringSet(string description)
        {
            // Same first-match lookup, by description.
            return sets.FirstOrDefault(item => item.description == description);
        }
    }
}
