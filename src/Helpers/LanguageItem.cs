using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// One language of the LanguagePanel: shows the language name and passes its click on to the
    /// panel. keyValuePair holds the language code and name.
    /// </summary>
    public class LanguageItem : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI textMesh;

        [HideInInspector] public KeyValuePair<string, string> keyValuePair;

        LanguagePanel languagePanel;

        [Inject]
        public void Construct(LanguagePanel languagePanel)
        {
            this.languagePanel = languagePanel;
        }

        public void UpdateContent(KeyValuePair<string, string> keyValuePair)
        {
            this.keyValuePair = keyValuePair;
            Tools.UpdateText(textMesh, keyValuePair.Value);
        }

        /// <summary>
        /// Hooked to the button's click.
        /// </summary>
        public void Selected()
        {
            languagePanel?.LanguageItemClicked(this);
        }

        /// <summary>
        /// Zenject factory that creates language items from the panel's item prefab.
        /// </summary>
        public class Factory : PlaceholderFactory<LanguageItem> { }
    }
}
