/*
 * Shows the room screen for a unit and starts its tasks. Zenject calls Construct, which stores the
 * services and initialises the room items. UpdateCurrentUnit stores the unit and its saved
 * progress, then looks up the RoomSet by unit id to set the title, background and each room item's
 * settings, status and position. A click on a room item records that item's saved data on
 * playManager and starts the task with a scene state event. A task with no content can instead be
 * marked completed with a set score. The back button raises a UnityEvent.
 */
using UnityEngine;
using Zenject;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Template.Helpers;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Linq;

namespace Template.Bullying
{
    public class TaskSelectionPanel : MonoBehaviour
    {

        [Header("Setup")]
        public TextMeshProUGUI titleTxt;
        public Image backgroundImage;
        public Transform roomItemParent;
        public GameObject urlPanel;
        public UnityEvent onBackButtonClicked;

        [HideInInspector]
        public Unit currentUnit;
        /// <summary>
        /// Saved progress for the current unit, used to find each room item's lesson progress by
        /// task id.
        /// </summary>
        public UnitProgress currentUnitSavedData;
        public RoomSet currentRoomSet;
        [HideInInspector]
        public ContentManager contentManager;

        Localization localization;
        SceneStateManager sceneStateManager;
        TaskManager taskManager;
        PlayManager playManager;
        UserDataManager userDataManager;

        [Header("Runtime")]
        public List<RoomItem> roomItems = new List<RoomItem>();

        [Header("Settings")]
        public Settings settings = new Settings();
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            /// <summary>
            /// When true, a task with no content is recorded as completed with emptyTaskScore
            /// instead of only logging a warning.
            /// </summary>
            public bool completeEmptyTasks = false;
            public int emptyTaskScore;

            [Header("Outline")]
            public Color incompletedColor;
            public Color completedColor;
            public SpriteOutline.Settings outlineSettings;

            public List<RoomSet> roomSets = new List<RoomSet>();

            public RoomSet ReturnRoomSetByUnitId(int unitId)
            {
                // Returns the first set whose unitId matches, or null when none does.
                return roomSets.FirstOrDefault(item => item.unitId == unitId);
            }

        }


        [Inject]
        public void Construct(Settings settings, ContentManager contentManager,
            Localization localization, SceneStateManager sceneStateManager,
            TaskManager taskManager, PlayManager playManager, UserDataManager userDataManager)
        {
            this.settings = settings;
            this.contentManager = contentManager;
            this.localization = localization;
            this.sceneStateManager = sceneStateManager;
            this.taskManager = taskManager;
            this.playManager = playManager;
            this.userDataManager = userDataManager;

            // Room items are initialised only after the services are injected, since each item
            // receives this panel.
            InitRoomItems();
        }

        public void InitRoomItems()
        {
            foreach (RoomItem roomItem in roomItems)
            {
                if (roomItem != null)
                {
                    roomItem.Init(this);
                }
            }
        }

        public void UpdateCurrentUnit(Unit unit, UnitProgress unitSavedData)
        {
            currentUnit = unit;
            playManager.currentUnit = unit;
            currentUnitSavedData = unitSavedData;
            UpdateCurrentUnitUI();
        }

        public void UpdateCurrentUnitUI()
        {
            // currentUnit must already be set; the room set found here is then used by the
            // background and room item updates.
            currentRoomSet = settings.ReturnRoomSetByUnitId(currentUnit.settings.unitId);
            UpdateTitle();
            UpdateBackgroundImage();
            UpdateRoomItems();
        }

        void UpdateTitle()
        {
            Tools.UpdateText(titleTxt, currentUnit.unitTxt.text);
        }

        void UpdateBackgroundImage()
        {
            Tools.UpdateSprite(backgroundImage, currentRoomSet.backgroundSprite);
        }

        public void UpdateRoomItems()
        {
            // Only the number of taskIds is compared; each item i takes the set for
            // roomitemSets[i].taskId. With three task ids and three items, item 0 gets
            // roomitemSets[0], so the list order decides which item shows which task.
            if (currentUnit.settings.taskIds.Count == roomItems.Count)
            {
                for (int i = 0; i < roomItems.Count; i++)
                {
                    RoomItemSet set = currentRoomSet.ReturnRoomItemSet(currentRoomSet.roomitemSets[i].taskId);

                    roomItems[i].UpdateSettings(set);
                    // Progress is looked up by the task id that UpdateSettings just stored on the
                    // item.
                    LessonProgress progress = currentUnitSavedData.ReturnLessonById(roomItems[i].settings.roomItemSet.taskId);
                    roomItems[i].UpdateStatus(progress);
                    roomItems[i].UpdatePosition(set.positionX, set.positionY);
                }
            }
            else if (currentUnit.settings.taskIds.Count == 1)
            {
                // A unit with one task updates only the first item, leaves its position as it is
                // and stores its progress straight on playManager as the current task data.
                RoomItemSet set = currentRoomSet.ReturnRoomItemSet(currentRoomSet.roomitemSets[0].taskId);
                roomItems[0].UpdateSettings(set);
                LessonProgress progress = currentUnitSavedData.ReturnLessonById(roomItems[0].settings.roomItemSet.taskId);
                roomItems[0].UpdateStatus(progress);
                playManager.currentTaskSavedData = progress;
            }
            else
            {
                // For any other count, no room item is updated.
                Debug.LogWarning("UnitId: " + currentUnit.settings.unitId + " - Room item count mismath");
            }
        }

        public void TaskButtonClicked(RoomItem roomItem)
        {
            if (settings.debugOn)
            {
                Debug.Log("Clicked taskId: " + roomItem.settings.roomItemSet.taskId);
            }
            taskManager.PlayClickSfx();
            // The saved data is stored before PlayTask, so it is already in place when the scene
            // event is raised. The id passed on is the saved lessonId.
            playManager.currentTaskSavedData = roomItem.settings.taskSaveData;
            PlayTask(roomItem.settings.taskSaveData.lessonId);
        }

        public void PlayTask(int taskId)
        {
            // A task with content is started through the "PlaySelectedTask" scene state event.
            if (contentManager.ReturnTaskByTaskId(taskId) != null)
            {
                sceneStateManager.PlayerEvent("PlaySelectedTask");
            }
            else
            {
                Debug.LogWarning("Task empty.");
                if (settings.completeEmptyTasks)
                {
                    if (settings.debugOn)
                    {
                        Debug.LogWarning("Task Completed manually");
                    }
                    // The task is recorded as completed with the set score, and then playManager
                    // ends it as completed.
                    UpdateTaskManually(currentUnit.settings.unitId, taskId, settings.emptyTaskScore, UnitStatus.completed);
                    playManager.TaskEnded(UnitStatus.completed);
                }
            }
        }

        void UpdateTaskManually(int unitId, int taskId, int score, UnitStatus newTaskStatus)
        {
            // Stores the level result and then updates the score, in that order.
            userDataManager.UpdateUserDataLevels(unitId, taskId, score, newTaskStatus, false);
            userDataManager.UpdateScore(false);
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void BackButtonClicked()
        {
            if (settings.debugOn)
            {
                Debug.Log("Back Button Clicked");
            }
            // The null-conditional call also covers an event with no instance assigned.
            onBackButtonClicked?.Invoke();
        }
    }
}
