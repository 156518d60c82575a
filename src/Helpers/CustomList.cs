/*
 * Runs a scrollable list of prefab rows and tracks one selected row. Awake finds the ScrollRect if
 * it is not assigned, collects the rows already under itemParent, and can destroy them. AddItem
 * instantiates rows that report clicks back to ItemClicked, which selects the row and raises its
 * index. PrepareListItemsContent pairs descriptions with texts to build the settings that AddItems
 * takes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class CustomList : MonoBehaviour
    {
        #region Variables
        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public string description;
            public GameObject itemPrefab;
            public bool startClear;
        }

        [Header("Setup")]
        public ScrollRect scrollRect;
        public GameObject itemOverlay;
        public GameObject itemParent;
        public UnityEvent<int> onItemSelected;

        [Header("Runtime")]
        public List<CustomListItem> items = new List<CustomListItem>();
        [HideInInspector] public CustomListItem selectedItem;
        #endregion
        #region Base

        private void Awake()
        {
            // Rows placed in the prefab are collected first, so startClear removes them too.
            CheckReferences();

            if (settings.startClear)
            {
                ClearItems();
            }
        }

        public void ClearItems()
        {
            if (items != null)
            {
                foreach (CustomListItem item in items)
                {
                    if (item != null)
                    {
                        Destroy(item.gameObject);
                    }
                }
                items.Clear();
                // Forces a layout pass so the emptied content size takes effect in the same frame.
                Canvas.ForceUpdateCanvases();
            }
        }

        public void AddItems(List<CustomListItem.Settings> itemSettings)
        {
            if (itemSettings != null && itemSettings.Any())
            {
                foreach(var item in itemSettings)
                {
                    AddItem(item);
                }
            }
        }

        public void AddItem(CustomListItem.Settings itemSettings)
        {
            if (itemSettings == null)
            {
                Debug.LogWarning($"{settings.description} - Missing itemSettings");
                return;
            }
            GameObject listItemGO = Instantiate(settings.itemPrefab, itemParent.transform);
            // Keeps new rows at unit scale under a scaled parent.
            listItemGO.transform.localScale = Vector3.one;
            var customListItem = listItemGO.GetComponent<CustomListItem>();
            customListItem.Init(this, itemSettings);
            items.Add(customListItem);
            if (settings.debugOn) Debug.Log($"Add item: {itemSettings.description} to {gameObject.name}");
        }

        public void ItemClicked(CustomListItem item)
        {
            // The row is selected before the event fires, so listeners can already read
            // selectedItem.
            SelectItem(item);
            onItemSelected?.Invoke(items.IndexOf(item));
        }

        #endregion
        #region Select Items
        public void SelectItem(string description)
        {
            if (items != null && items.Any())
            {
                // Picks the first row whose description matches and sets selectedItem to null if
                // no row matches. An empty list leaves the selection unchanged.
                selectedItem = items.FirstOrDefault(item => item.settings.description == description);
            }
        }

        public void SelectItem(int itemIndex)
        {
            // An index out of range leaves selectedItem unchanged.
            if (items != null && items.Any() && itemIndex >= 0 && itemIndex < items.Count)
            {
                SelectItem(items[itemIndex]);
                return;
            }
        }
        public void SelectItem(CustomListItem customListItem)
        {
            if (customListItem != null)
            {
                selectedItem = customListItem;
            }
        }
        #endregion

        #region Latest Items
        public List<CustomListItem.Settings> PrepareListItemsContent(List<string> descriptions, List<string> texts)
        {
            List<CustomListItem.Settings> returnSettings = new List<CustomListItem.Settings>();
            // Pairs the entries by position: descriptions ["a","b"] with texts ["A","B"] give two
            // settings, ("a","A") and ("b","B"). When EqualCount is false, null is returned, and
            // AddItems then adds nothing.
            if (descriptions.EqualCount(texts))
            {
                for (int i = 0; i < texts.Count; i++)
                {
                    returnSettings.Add(new CustomListItem.Settings(descriptions[i], texts[i]));
                }
            }
            else
            {
                Debug.LogWarning($"Missing content for CustomList");
                returnSettings = null;
            }

            return returnSettings;
        }

        public void ResetPosition()
        {
            scrollRect?.ScrollToTop();
        }

        #endregion

        #region Default
        private void CheckReferences()
        {
            // Uses an assigned ScrollRect first and searches children only when none is set.
            if (scrollRect == null)
            {
                scrollRect = GetComponentInChildren<ScrollRect>();
            }

            items = itemParent.transform.ReturnChildListMonoBehaviour<CustomListItem>();
        }
        #endregion
    }
}
