/*
 * Runs a dropdown built from prefab items under itemParent, with an overlay that opens and closes.
 * Awake first collects the item components already under the parent and can then destroy them.
 * AddItem instantiates new rows and hands each one this list, so their clicks come back to
 * ItemClicked or ItemActionClicked. Those handlers report the item's index through UnityEvents and
 * toggle the overlay. SelectItem copies a chosen item's text onto the main button.
 */
using System.Collections.Generic;
using System.Linq;
using Template;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class CustomDropdownList : MonoBehaviour
    {
        #region Variables

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public string description;
            public GameObject itemPrefab;
            [Tooltip("Clear List items on Awake")] public bool startClear;
            [Tooltip("Open List panel on OnEnable")] public bool startOpen;
        }

        [Header("Setup")]
        public GameObject itemOverlay;
        public GameObject itemParent;
        [HideInInspector] public CustomDropdownItem selectedItem;
        public UnityEvent onMainButtonClicked;
        public UnityEvent<int> onItemSelected;

        public string itemActionEventName;
        public UnityEvent<string, int> onItemAction;

        public UnityEvent clickSfxEvent;

        /// <summary>
        /// Indices raised by the events are positions in this list, in the order the items were
        /// collected or added.
        /// </summary>
        List<CustomDropdownItem> items = new List<CustomDropdownItem>();
        #endregion

        #region Base

        private void Awake()
        {
            // The existing children are collected before the optional clear, so startClear also
            // destroys items placed in the prefab.
            CheckReferences();

            if (settings.startClear)
            {
                ClearItems();
            }
        }

        void OnEnable()
        {
            // Each time the component is enabled, the overlay is reset to open or closed according
            // to startOpen.
            itemOverlay?.gameObject.SetActive(settings.startOpen);
        }

        public void ClearItems()
        {
            if (items != null && items.Any())
            {
                foreach (CustomDropdownItem item in items)
                {
                    if (item != null)
                    {
                        // Entries that were already destroyed elsewhere are skipped.
                        Destroy(item.gameObject);
                    }
                }
                items.Clear();
                // Forces a layout pass right away, so layout code in the same frame sees the list
                // without the removed rows.
                Canvas.ForceUpdateCanvases();
            }
        }

        public void AddItems(List<CustomDropdownItem.Settings> itemSettings)
        {
            if (itemSettings != null && itemSettings.Any())
            {
                foreach (var item in itemSettings)
                {
                    AddItem(item);
                }
            }
        }

        public void AddItem(CustomDropdownItem.Settings itemSettings)
        {
            if (itemSettings == null)
            {
                Debug.LogWarning($"{settings.description} - Missing itemSettings");
                return;
            }
            GameObject listItemGO = Instantiate(settings.itemPrefab, itemParent.transform);
            // Resets the scale to 1 after parenting, so a scaled canvas does not change the size
            // of new rows.
            listItemGO.transform.localScale = Vector3.one;
            var customDDLItem = listItemGO.GetComponent<CustomDropdownItem>();
            // Gives the row this list so its clicks come back to ItemClicked and
            // ItemActionClicked.
            customDDLItem.Init(this, itemSettings);
            items.Add(customDDLItem);
            if (settings.debugOn) Debug.Log($"{settings.description} - Add item: {itemSettings.description}");
        }

        public void MainButtonClicked()
        {
            if (settings.debugOn) Debug.Log($"{settings.description} - Main Button clicked");
            clickSfxEvent?.Invoke();
            onMainButtonClicked?.Invoke();
            ToggleDDL();
        }

        public void ItemClicked(CustomDropdownItem item)
        {
            if (settings.debugOn) Debug.Log($"{settings.description} - Item clicked: {item.name}");
            clickSfxEvent?.Invoke();
            // Reports the position of the item in items, or -1 if it is not there. This does not
            // change selectedItem or the main button text; SelectItem does that.
            onItemSelected?.Invoke(items.IndexOf(item));
            ToggleDDL();
        }

        public void SelectItem(int itemIndex)
        {
            // An index out of range leaves selectedItem as it was but blanks the main button text.
            if (items != null && items.Any() && itemIndex >= 0 && itemIndex < items.Count)
            {
                selectedItem = items[itemIndex];
                UpdateMainButtonText(selectedItem.settings.text);
                return;
            }
            UpdateMainButtonText("");
        }

        public void ItemActionClicked(CustomDropdownItem item)
        {
            // Items this list does not hold are ignored.
            if (items.Contains(item))
            {
                if (settings.debugOn) Debug.Log($"{settings.description} - Item Action clicked: {item.settings.description}");
                clickSfxEvent?.Invoke();
                // selectedItem is updated only when a listener event exists. The event passes the
                // item's description together with its index.
                if (onItemAction != null)
                {
                    selectedItem = item;
                    onItemAction?.Invoke(item.settings.description, items.IndexOf(item));
                }
            }
        }

        #endregion

        #region Latest Items

        public void UpdateMainButtonText(string txt)
        {
            // A null text is ignored, while an empty string clears the label.
            if (txt != null)
            {
                mainButtonTxt?.SetText(txt);
                if (settings.debugOn) Debug.Log($"{settings.description} - Select: {txt}");
            }
        }

        public Button mainButton;
        public TMPro.TextMeshProUGUI mainButtonTxt;

        public void ToggleDDL()
        {
            if (settings.debugOn) Debug.Log($"Toggle DDL: {!itemOverlay.activeInHierarchy}");
            // Flips the overlay based on activeInHierarchy. An overlay whose parent is inactive
            // therefore counts as closed and is set active.
            itemOverlay?.SetActive(!itemOverlay.activeInHierarchy);
        }

        public int ReturnItemCount()
        {
            return items.Count;
        }

        #endregion

        #region Default
        private void CheckReferences()
        {
            // Replaces items with the CustomDropdownItem components found through itemParent's
            // transform, so itemParent must be assigned before Awake.
            items = itemParent.transform.ReturnChildListMonoBehaviour<CustomDropdownItem>();
        }

        #endregion
    }
}
