using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Row of UICounterItems under itemParent that shows a count: the first items are shown
    /// active, the rest with the disabled material.
    /// </summary>
    public class UICounter : MonoBehaviour
    {
        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings : BaseSettings
        {
            [Tooltip("Material each item copies for its inactive look")]
            public Material disabledMaterial;
            [Tooltip("Material variable set to true when an item is inactive")]
            public string materialVariable;
        }

        [Header("Setup")]
        public Transform itemParent;

        [Header("Runtime")]
        public List<UICounterItem> items = new List<UICounterItem>();
        public int count;

        void Awake()
        {
            CheckReferences();
        }

        /// <summary>
        /// Shows the first count items active and the others inactive; a count above the item
        /// number shows them all active.
        /// </summary>
        public void UpdateCounter(int count)
        {
            this.count = count;

            for (int i = 0; i < items.Count; i++)
            {
                items[i].activated = i < count;
                items[i].ShowActive(items[i].activated);
            }

            if (settings.debugOn) Debug.Log(gameObject.name + " counter: " + count + "/" + items.Count);
        }

        void CheckReferences()
        {
            if (itemParent == null)
                itemParent = transform;

            items = itemParent.ReturnChildListMonoBehaviour<UICounterItem>();

            foreach (UICounterItem item in items)
            {
                item.Init(this);
            }
        }
    }
}
