/*
 * Lets a UI item be dragged with the pointer and either dropped into a drop zone or sent back to
 * its slot. OnBeginDrag lifts the item under rootTransform and stops it from blocking raycasts, so
 * the targets under the pointer can still receive events. OnDrag keeps it under the pointer, and
 * OnEndDrag returns it to startParent if nothing took it out of rootTransform. SetParentZone
 * places the item in a zone's drop point, which becomes the new return parent, or sends it back to
 * its first slot when given null. Init and UpdateDrag must run before dragging, because the
 * handlers read taskDragUI and rootTransform.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using Zenject;
using UnityEngine.UI;
using Template.Helpers;

namespace Template.Bullying
{
    public class DragItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public TextMeshProUGUI txt;
        public Transform rootTransform;
        public Transform startParent;
        public DropZoneItem parentZone;
        public CanvasGroup canvasGroup;

        public int matchId;
        public bool active = true;

        /// <summary>
        /// Position among the siblings of the old parent, saved on each begin drag and restored by
        /// ReturnToStartParent.
        /// </summary>
        int siblingIndex;
        // The drag point the item was created under; startParent moves to a zone on a drop.
        Transform startSlot;
        TaskDragUI taskDragUI;

        public class Factory : PlaceholderFactory<DragItem> { }

        public void Init(TaskDragUI taskDragUI)
        {
            this.taskDragUI = taskDragUI;
            CheckReferences();
        }

        public void UpdateText(string text)
        {
            txt.text = text;
        }

        public void SetTextColor(Color color)
        {
            txt.color = color;
        }

        public void UpdateMatchId(int matchId)
        {
            this.matchId = matchId;
        }

        public void UpdateDrag(Transform rootTransform, Transform startParent)
        {
            this.rootTransform = rootTransform;
            this.startParent = startParent;
            startSlot = startParent;
        }

        #region DRAG
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Inactive items ignore dragging entirely.
            if (!active) return;
            if (taskDragUI.settings.debugDrag)
            {
                Debug.Log(gameObject.name + " BeginDrag");
            }
            siblingIndex = transform.GetSiblingIndex();
            // Keeping the world position while moving the item under rootTransform stops it from
            // jumping on the first frame.
            transform.SetParent(rootTransform, true);
            canvasGroup.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!active) return;
            Vector3 screenPoint = eventData.position;
            // ScreenToWorldPoint takes z as the distance from the camera. With the camera at z =
            // -10, z becomes 10 and the item lands on the world plane z = 0.
            screenPoint.z = Camera.main.transform.position.z * -1;
            transform.position = Camera.main.ScreenToWorldPoint(screenPoint); 
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (taskDragUI.settings.debugDrag)
            {
                Debug.Log(gameObject.name + " EndDrag");
            }
            if (!active) return;
            // The parent is still rootTransform only if nothing moved the item into a zone during
            // the drag, so it goes back to where it started.
            if (transform.parent == rootTransform)
            {
                ReturnToStartParent();
            }
            // Turns raycast blocking back on so the item can be grabbed again.
            canvasGroup.blocksRaycasts = true;
        }

        public void ReturnToStartParent()
        {
            if (taskDragUI.settings.debugDrag)
            {
                Debug.Log(gameObject.name + " ReturnToStartParent: " + startParent.name);
            }
            transform.SetParent(startParent);
            transform.localPosition = Vector3.zero;
            // The saved index comes from the parent the item left at begin drag, which may not be
            // startParent if the item was moved into a zone since then.
            transform.SetSiblingIndex(siblingIndex);
        }

        public void SetParentZone(DropZoneItem dropZone)
        {
            parentZone = dropZone;
            if (dropZone != null)
            {
                if (taskDragUI.settings.debugDrag)
                {
                    Debug.Log(gameObject.name + " Set dropZone: " + dropZone.name);
                }
                // Passing false for worldPositionStays places the item in the drop point's local
                // space, and it is then centred on that point.
                transform.SetParent(dropZone.dropPoint, false);
                transform.localPosition = Vector3.zero;

                // Makes later drags that miss every zone return the item to this zone instead of
                // to its first slot.
                startParent = dropZone.dropPoint;

            }
            else
            {
                // Out of its zone, the item goes back to the slot it started in.
                startParent = startSlot;
                ReturnToStartParent();
            }
        }
        #endregion

        public void Remove()
        {
            Destroy(gameObject);
        }


        void CheckReferences()
        {
            // Falls back to the first TextMeshProUGUI among the children when none was assigned.
            if (txt == null)
            {
                txt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
