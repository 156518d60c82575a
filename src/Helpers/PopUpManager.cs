using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;

namespace Template.Helpers
{
    // class to manage the collectible pop ups
    public class PopUpManager
    {
        [Serializable]
        public class Settings
        {
            // reference for the pop up prefab
            public GameObject popUpPrefab;

            // pop up size multiplier
            public float sizeMultiplier = 1;

            public CollectiblePopUp.Settings defaultSettings = new CollectiblePopUp.Settings();

            public List<CollectiblePopUpItem> popUpItems = new List<CollectiblePopUpItem>();

            public CollectiblePopUpItem ReturnItem(CollectibleType collectibleType)
            {
                return popUpItems.FirstOrDefault(item => item.collectibleType == collectibleType);
            }
        }

        [Serializable]
        public class CollectiblePopUpItem
        {
            public CollectibleType collectibleType;
            public Sprite sprite;

            public AudioClip collectSound;

            // pop up text
            public string prefix;
            public string suffix;
        }

        // pop up manager settings
        public Settings settings = new Settings();

        // the factory to hanle the collectible pop ups instante
        private CollectiblePopUp.Factory collectiblePopUpFactory;

        [Inject]
        public void Construct(Settings settings, CollectiblePopUp.Factory collectiblePopUpFactory)
        {
            this.settings = settings;
            this.collectiblePopUpFactory = collectiblePopUpFactory;
        }

        /// <summary>
        /// The pop-up is parented to the target and centred on it; its own Start then records the
        /// float-up goal.
        /// </summary>
        public CollectiblePopUp CreatePopUpAndReturn(Transform targetPoint, CollectibleType type, int value)
        {
            var popUp = collectiblePopUpFactory.Create();
            popUp.transform.SetParent(targetPoint);
            popUp.transform.localPosition = Vector3.zero;
            popUp.transform.localScale = Vector3.one * settings.sizeMultiplier;
            popUp.UpdateSettings(settings.defaultSettings);

            // A type with no item set up shows the default prefix and suffix and no sprite.
            var popUpItem = settings.ReturnItem(type);
            // Builds text such as prefix, "+5", suffix; a negative value shows "-5". Empty prefix
            // or suffix fall back to the default settings.
            popUp.Init(Tools.OrDefault(popUpItem?.prefix, settings.defaultSettings.prefix) + (value >= 0 ? "+" : "-") + Mathf.Abs(value) + Tools.OrDefault(popUpItem?.suffix, settings.defaultSettings.suffix), popUpItem?.sprite);
            return popUp;
        }
    }
}
