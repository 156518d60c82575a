/*
 * Serializable pair of a description and a text, with an empty and a filling constructor.
 */
using UnityEngine;

namespace Template.Bullying {
    [System.Serializable]
    public class TextDescription {
        public string description;
        public string text;

        /// <summary>
        /// Declaring the two-argument constructor removes the implicit default one, so this keeps
        /// parameterless construction available.
        /// </summary>
        public TextDescription() { }

        public TextDescription(string description, string text)
        {
            this.description = description;
            this.text = text;
        }
    }
}
