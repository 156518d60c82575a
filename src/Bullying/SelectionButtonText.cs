/*
 * Serializable record pairing a text component with a description, a text key and caption text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Bullying {
    [System.Serializable]
    public class SelectionButtonText {
        public TextMeshProUGUI textMesh;
        public string description;
        public string textKey;
        public string captionText;
    }
}
