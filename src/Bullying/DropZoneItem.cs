using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// Drop target of the matching task: it shows a sideAText and takes one DragItem under its drop
    /// point. matchId is the value the placed item is compared with.
    /// </summary>
    public class DropZoneItem : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public TextMeshProUGUI txt;
        /// <summary>
        /// Where a dropped item is placed; the zone itself when not set.
        /// </summary>
        public Transform dropPoint;
        /// <summary>
        /// Tinted with the drop hover colour while an item is dragged over a free zone.
        /// </summary>
        public Image backgroundImage;

        public int matchId;
        public bool active = true;
        public DragItem childItem;

        TaskDragUI taskDragUI;
        Color defaultColor;

        public class Factory : PlaceholderFactory<DropZoneItem> { }

        public void Init(TaskDragUI taskDragUI)
        {
            this.taskDragUI = taskDragUI;
            CheckReferences();

            if (backgroundImage != null)
            {
                defaultColor = backgroundImage.color;
            }
        }

        public void UpdateText(string text)
        {
            txt.text = text;
        }

        public void UpdateMatchId(int matchId)
        {
            this.matchId = matchId;
        }

        #region DROP
        /// <summary>
        /// Hands the dropped item to the task, which places it here or sends it back.
        /// </summary>
        public void OnDrop(PointerEventData eventData)
        {
            DragItem dragItem = ReturnDraggedItem(eventData);
            if (dragItem == null || taskDragUI == null)
            {
                return;
            }

            ShowHover(false);
            taskDragUI.ItemDroppedInZone(dragItem, this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Only a free zone under a dragged item lights up.
            if (active && childItem == null && ReturnDraggedItem(eventData) != null)
            {
                ShowHover(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ShowHover(false);
        }

        DragItem ReturnDraggedItem(PointerEventData eventData)
        {
            if (eventData == null || eventData.pointerDrag == null)
            {
                return null;
            }

            return eventData.pointerDrag.GetComponent<DragItem>();
        }

        void ShowHover(bool enable)
        {
            if (backgroundImage != null && taskDragUI != null)
            {
                backgroundImage.color = enable ? taskDragUI.settings.dropHoverColor : defaultColor;
            }
        }
        #endregion

        public void Remove()
        {
            Destroy(gameObject);
        }

        void CheckReferences()
        {
            if (txt == null)
            {
                txt = GetComponentInChildren<TextMeshProUGUI>();
            }

            if (dropPoint == null)
            {
                dropPoint = transform;
            }
        }
    }
}
