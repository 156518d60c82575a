/*
 * Shows one entry of a UICounter using a background image and a value text. Each item gives its
 * image its own copy of the manager's disabled material, so setting the material variable changes
 * only this entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Template;

namespace Template.Helpers
{
    public class UICounterItem : MonoBehaviour
    {
        [Header("Setup")]
        public Image backImage;
        public TextMeshProUGUI valueTxt;
        public UICounter manager;
        [Header("Runtime")]
        public bool activated;
        Material ownMaterial;

        void Awake()
        {
            // manager must already be assigned in the inspector because Awake runs before Init can
            // set it. The copy keeps per-item material changes off the shared asset.
            ownMaterial = new Material(manager.settings.disabledMaterial);
            backImage.SetMaterial(ownMaterial);
        }

        public void Init(UICounter uICounter)
        {
            manager = uICounter;
        }

        public void ShowActive(bool enabled)
        {
            // Passes the inverse of enabled, so the material variable is set when the item is
            // inactive.
            backImage.SetImageMaterialVariable(manager.settings.materialVariable, !enabled, manager.settings.debugOn);
        }

        public void UpdateImage(Sprite sprite)
        {
            backImage.UpdateSprite(sprite);
        }

        public void UpdateTxt(string txt)
        {
            valueTxt?.SetText(txt);
        }
    }
}
