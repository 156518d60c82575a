using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// Moves selection through UI controls with the configured keys. Shift reverses the direction.
    /// </summary>
    public class UITabNavigator : MonoBehaviour
    {
        public bool debugOn;
        public UpdateMethod updateMethod;
        public bool wrapAround;
        public KeyCode[] keyCodes;

        private List<Selectable> orderedSelectables = new List<Selectable>();

        /// <summary>
        /// The order is built once. Controls enabled or created later are left out until
        /// SortSelectables runs again.
        /// </summary>
        private void Start()
        {
            SortSelectables();
        }
        void Update()
        {
            if (updateMethod == UpdateMethod.update)
                CheckInputKeys();
        }
        void FixedUpdate()
        {
            if (updateMethod == UpdateMethod.fixedUpdate)
                CheckInputKeys();
        }
        void CheckInputKeys()
        {
            if (Tools.AnyKeyCodeDown(keyCodes, debugOn))
                HandleHotkeySelect(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift), wrapAround);
        }
        public void SortSelectables()
        {
            // allSelectablesArray lists only Selectables that are currently active and enabled.
            List<Selectable> unsortedSelectables = Selectable.allSelectablesArray.ToList();
            orderedSelectables = new List<Selectable>(unsortedSelectables.Count);

            for (int i = 0; i < unsortedSelectables.Count; ++i)
                orderedSelectables.Insert(FindSortedIndexForSelectable(i, unsortedSelectables[i]), unsortedSelectables[i]);
        }
        public void ClearSelectables()
        {
            orderedSelectables.Clear();
        }
        /// <summary>
        /// Handles the input event to select. Selects the previous or next <see cref="Selectable"/> GameObject depending upon whether or not the shift key is held.
        /// </summary>
        /// <param name="isNavigateBackward">If set to <c>true</c> is navigate backward.</param>
        /// <param name="isWrapAround">If set to <c>true</c> this is wrap around.</param>
        void HandleHotkeySelect(bool isNavigateBackward, bool isWrapAround)
        {
            GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;

            if (selectedGameObject != null && selectedGameObject.activeInHierarchy)
            {
                Selectable selectableToSelect = null;
                Selectable uiElement = selectedGameObject.GetComponent<Selectable>();

                if (uiElement != null)
                {
                    // Use cached list of orderedSelectables
                    selectableToSelect = FindNextSelectable(orderedSelectables.IndexOf(uiElement), isNavigateBackward, isWrapAround);
                    if (selectableToSelect != null)
                        selectableToSelect.Select();
                }
                else
                    SelectFirstSelectable();
            }
            else
                SelectFirstSelectable();
        }

        void SelectFirstSelectable()
        {
            if (orderedSelectables.Any())
                orderedSelectables[0].Select();
        }
        /// <summary>
        /// Finds the next selectable element given a reference point and whether or not we are navigating backward.
        /// </summary>
        /// <returns>The next selectable.</returns>
        /// <param name="currentSelectableIndex">Current selectable index.</param>
        /// <param name="isNavigateBackward">If set to <c>true</c> is navigate backward.</param>
        /// <param name="isWrapAround">If set to <c>true</c> is wrap around.</param>
        Selectable FindNextSelectable(int currentSelectableIndex, bool isNavigateBackward, bool isWrapAround)
        {
            Selectable nextSelectable = null;

            int totalCount = orderedSelectables.Count;

            // With zero or one entry, nothing moves and null is returned.
            if (totalCount > 1)
            {
                if (isNavigateBackward)
                {
                    // A control left out of the order (index -1) counts as the first one.
                    if (currentSelectableIndex <= 0)
                        nextSelectable = isWrapAround ? orderedSelectables[totalCount - 1] : null;
                    else
                        nextSelectable = orderedSelectables[currentSelectableIndex - 1];
                }
                else
                {
                    if (currentSelectableIndex == totalCount - 1)
                        nextSelectable = isWrapAround ? orderedSelectables[0] : null;
                    else
                        nextSelectable = orderedSelectables[currentSelectableIndex + 1];
                }
            }

            return nextSelectable;
        }
        /// <summary>
        /// Finds the sorted position for a selectable given its current index and the unsorted list of selectables.
        /// </summary>
        /// <returns>The sorted index for selectable.</returns>
        /// <param name="selectableIndex">Selectable index.</param>
        /// <param name="selectableToSort">Selectable to sort.</param>
        int FindSortedIndexForSelectable(int selectableIndex, Selectable selectableToSort)
        {
            int newIndex = selectableIndex;

            if (selectableIndex > 0)
            {
                int previousSelectableIndex = selectableIndex - 1;
                Vector3 previousSelectablePosition = orderedSelectables[previousSelectableIndex].transform.position;
                Vector3 selectablePosition = selectableToSort.transform.position;

                // Walks back past every earlier entry that is lower, or on the same row and
                // further right. For example, a control at y 100 inserted after ones at y 200 and
                // 50 lands between them.
                if (previousSelectablePosition.y < selectablePosition.y || (previousSelectablePosition.y == selectablePosition.y && previousSelectablePosition.x > selectablePosition.x))
                    newIndex = FindSortedIndexForSelectable(previousSelectableIndex, selectableToSort);
            }

            return newIndex;
        }
    }
}
