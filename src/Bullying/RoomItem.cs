using System;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Bullying
{
    /// <summary>
    /// A clickable object in a unit's room, bound to one task and to that task's saved progress.
    /// Its outline shows whether the task is completed.
    /// </summary>
    public class RoomItem : MonoBehaviour
    {
        public Image itemImage;
        public Button button;
        /// <summary>
        /// Optional; coloured with the panel's completed or incompleted colour.
        /// </summary>
        public SpriteOutline spriteOutline;
        /// <summary>
        /// Optional mark shown on a completed task.
        /// </summary>
        public GameObject completedMark;

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public RoomItemSet roomItemSet;
            public LessonProgress taskSaveData;
        }

        TaskSelectionPanel taskSelectionPanel;

        public void Init(TaskSelectionPanel taskSelectionPanel)
        {
            this.taskSelectionPanel = taskSelectionPanel;

            if (spriteOutline != null)
            {
                spriteOutline.Init(taskSelectionPanel.settings.outlineSettings, taskSelectionPanel.settings.incompletedColor);
            }
        }

        /// <summary>
        /// Takes the item's task and sprite; a set without a sprite keeps the current one.
        /// </summary>
        public void UpdateSettings(RoomItemSet roomItemSet)
        {
            settings.roomItemSet = roomItemSet;

            if (roomItemSet != null && roomItemSet.sprite != null && itemImage != null)
            {
                itemImage.sprite = roomItemSet.sprite;
            }
        }

        /// <summary>
        /// Keeps the task's saved progress, which the click passes on, and shows whether the task
        /// is completed. The unit's lock already gates entry, so every item of an open room stays
        /// clickable.
        /// </summary>
        public void UpdateStatus(LessonProgress taskSaveData)
        {
            settings.taskSaveData = taskSaveData;

            bool completed = taskSaveData != null && taskSaveData.gameState == UnitStatus.completed.ToString();

            if (completedMark != null)
            {
                completedMark.SetActive(completed);
            }

            if (spriteOutline != null && taskSelectionPanel != null)
            {
                spriteOutline.ActivateOutline(true);
                spriteOutline.FocusOutline(true, completed ? taskSelectionPanel.settings.completedColor : taskSelectionPanel.settings.incompletedColor);
            }
        }

        /// <summary>
        /// Places the item at its anchored position in the room.
        /// </summary>
        public void UpdatePosition(float positionX, float positionY)
        {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform != null)
            {
                rectTransform.anchoredPosition = new Vector2(positionX, positionY);
            }
            else
            {
                transform.localPosition = new Vector3(positionX, positionY, transform.localPosition.z);
            }
        }

        #region These are referenced from UI button events

        public void ButtonClicked()
        {
            // The task to play is read from the saved progress, so an item without it does
            // nothing.
            if (taskSelectionPanel == null || settings.taskSaveData == null)
            {
                Debug.LogWarning("RoomItem " + name + " has no task progress");
                return;
            }

            taskSelectionPanel.TaskButtonClicked(this);
        }

        #endregion
    }
}
