/*
 * Serializable list of avatars with a version number, and lookups that find an entry by id or by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    [Serializable]
    public class AvatarOptions 
    {
        public List<Avatar> avatars = new List<Avatar>();
        public int version;

        [System.Serializable]
        public class Avatar
        {
            public int id;
            public string name;
            public string description;
            public string imageUrl;
            public int categoryId;
            public int order;

            public Sprite sprite;

            public string ReturnSpriteFileName()
            {
                // Returns the empty string when no sprite is assigned, so callers never get null.
                return sprite!=null? sprite.name:"";
            }

        }

        public Avatar ReturnAvatarById(int id)
        {
            // When ids repeat, the first match in list order wins; when none matches, the result
            // is null.
            return avatars.FirstOrDefault(item => item.id == id);
        }

        public Avatar ReturnAvatarByName(string name)
        {
            // The name match is exact and case-sensitive; with duplicates the first entry wins,
            // and null is returned when none matches.
            return avatars.FirstOrDefault(item => item.name == name);
        }
    }
}
