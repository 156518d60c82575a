/*
 * Runs a drag-and-drop matching task: each answer entry becomes a draggable item with its side B
 * text inside its own DragPoint, and a drop zone with its side A text, both tagged with the entry
 * index plus one as matchId. Drag items report drops through ItemDroppedInZone, which accepts only
 * an active empty zone, records the player's answer and checks for remaining items. When none
 * remain, input is blocked, the timer stops and after a delay the panels hide. The score is then
 * computed per zone, at once or after a feedback text and end button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Template.Helpers;
using Zenject;
using System.Linq;
using TMPro;

namespace Template.Bullying
{
    public class TaskDragUI : TaskGenericUI
    {
        public GameObject questionPanel;
        public TextMeshProUGUI questionTxt;

        public Transform rootTransform;

        public Transform dragParent;
        public Transform dropZoneParent;

        private List<DropZoneItem> dropZoneItems = new List<DropZoneItem>();
        private List<DragItem> dragItems = new List<DragItem>();

        public GameObject feedbackpanel;
        public TextMeshProUGUI feedbackTxt;
        public Button endTaskButton;


        private DragSet usedDataSet;

        private ContentManager contentManager;
        private Localization localization;
        private AudioManager audioManager;
        private AnimHelper animHelper;
        private DragItem.Factory dragItemFactory;
        private DropZoneItem.Factory dropZoneItemFactory;
        private DragPoint.Factory dragPointFactory;


        [System.Serializable]
        public class Settings : BaseSettings
        {
            public bool debugDrag;
            /// <summary>
            /// Points for a correct match at an even position; correctAltPoints is used for odd
            /// positions.
            /// </summary>
            public int correctPoints;
            public int correctAltPoints;
            public string defaultQuestionTxtLocaleKey;
            public bool shuffleItems = false;
            public GameObject dragItemPrefab;
            public GameObject dropZoneItemPrefab;
            public GameObject dragPointPrefab;
            public Color dropHoverColor;

            public float endTaskDelay;
        }

        public Settings settings = new Settings();


        #region Construct

        [Inject]
        public void Construct(ContentManager contentManager,
                              Localization localization,
                              AudioManager audioManager,
                              AnimHelper animHelper,
                              DragItem.Factory dragItemFactory,
                              DropZoneItem.Factory dropZoneItemFactory,
                              DragPoint.Factory dragPointFactory)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.animHelper = animHelper;
            this.dragItemFactory = dragItemFactory;
            this.dropZoneItemFactory = dropZoneItemFactory;
            this.dragPointFactory = dragPointFactory;

            CheckReferences();
        }

        #endregion

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            // Replaces the Inspector settings with the TaskManager's, so prefabs, points and
            // delays come from there.
            this.settings = taskManager.settings.taskDragUISettings;

            // The score is reset only here; CalculateScore adds to it.
            currentScore = 0;
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            DragSet dragSet = taskDataSet as DragSet;
            usedDataSet = Tools.CloneJson(dragSet);

            totalScore = 0;
            // Example: three answers with correctPoints 10 and correctAltPoints 5 give 10 + 5 + 10
            // = 25.
            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                totalScore += Number.IsEven(i) ? settings.correctPoints : settings.correctAltPoints;
            }
        }

        public override void CreateNextQuestion()
        {
            questionTxt.text = Tools.OrDefault(usedDataSet.questionText, localization.Txt(settings.defaultQuestionTxtLocaleKey));

            ResetPanelItems();

            CreateDragItems();

            CreateDropZoneItems();

            // Important to ensure the proper layout positioning
            Canvas.ForceUpdateCanvases();

            SetBlocker(false);
        }

        private void ResetPanelItems()
        {
            dragParent.gameObject.SetActive(true);
            dropZoneParent.gameObject.SetActive(true);
            questionPanel.SetActive(true);
            ShowFeedbackText(false);
        }


        private void CreateDragItems()
        {
            // Removes the items from a previous run, or the ones CheckReferences found under the
            // parent, before building new ones.
            ClearDragItems();

            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                dragItems.Add(CreateAndReturnDragItem(i));
            }

            // Important to ensure the proper layout positioning
            Canvas.ForceUpdateCanvases();

            if (settings.shuffleItems)
            {
                // Each item is the only child of its drag point, so the points are shuffled.
                Tools.ShuffleSiblings(dragItems.Select(item => item.transform.parent).ToList());
            }
        }

        private void CreateDropZoneItems()
        {
            ClearDropZoneItems();

            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                dropZoneItems.Add(CreateAndReturnDropZoneItem(i));
            }

            // Important to ensure the proper layout positioning
            Canvas.ForceUpdateCanvases();

            if (settings.shuffleItems)
            {
                // A new list is passed, so dropZoneItems itself keeps answer order.
                Tools.ShuffleSiblings(dropZoneItems.Select(item => item.transform).ToList());
            }
        }

        private DragItem CreateAndReturnDragItem(int index)
        {
            DragPoint dragPoint = dragPointFactory.Create();
            dragPoint.transform.PositionToParent(dragParent, 1f);
            // Points are named 1, 2, 3 and so on after the answer index plus one.
            dragPoint.name = (index + 1).ToString();

            DragItem dragItem = dragItemFactory.Create();
            dragItem.transform.PositionToParent(dragPoint.transform, 1f);
            // The item is placed inside the point and recorded as its child, so each point holds
            // one item.
            dragPoint.SetChild(dragItem.gameObject);

            dragItem.Init(this);
            // Index 0 gets matchId 1, the same as the zone built from that entry, which is how a
            // correct pair is recognized.
            dragItem.UpdateMatchId(index + 1);
            dragItem.UpdateText(usedDataSet.answers[index].sideBText);
            dragItem.UpdateDrag(rootTransform, dragPoint.transform);
            dragItem.active = true;
            dragItem.name = (index + 1).ToString() + ". " + usedDataSet.answers[index].sideBText;

            return dragItem;
        }

        private DropZoneItem CreateAndReturnDropZoneItem(int index)
        {
            DropZoneItem dropZoneItem = dropZoneItemFactory.Create();
            dropZoneItem.transform.PositionToParent(dropZoneParent, 1f);

            dropZoneItem.Init(this);
            dropZoneItem.UpdateMatchId(index + 1);
            dropZoneItem.UpdateText(usedDataSet.answers[index].sideAText);
            dropZoneItem.active = true;
            dropZoneItem.name = (index + 1).ToString() + ". " + usedDataSet.answers[index].sideAText;

            return dropZoneItem;
        }


        // Called by a dragItem
        public void ItemDroppedInZone(DragItem dragItem, DropZoneItem dropZoneItem)
        {
            if (settings.debugOn)
            {
                Debug.Log(dragItem.name + " Drop on: " + dropZoneItem.name);
            }

            // A drop counts only into a zone that is still active and empty; otherwise the item
            // goes back to its start parent.
            if (dropZoneItem.active && dropZoneItem.childItem == null)
            {
                // An item moved from another zone frees that zone's child slot first.
                if (dragItem.parentZone != null)
                {
                    dragItem.parentZone.childItem = null;

                }

                dropZoneItem.childItem = dragItem;

                dragItem.SetParentZone(dropZoneItem);

                // Both sides are marked used, so the item no longer counts as remaining and the
                // zone rejects further drops.
                dragItem.active = dropZoneItem.active = false;

                // The zone's matchId is its answer index + 1, so equal zone texts stay apart.
                usedDataSet.answers[dropZoneItem.matchId - 1].playerAnswer = dragItem.txt.text;

                taskManager.PlayClickSfx();

                CheckRemainingMatches();
            }
            else
            {
                dragItem.ReturnToStartParent();
            }

            // Important to ensure the proper layout positioning
            Canvas.ForceUpdateCanvases();
        }



        public void CheckRemainingMatches()
        {
            // Finishes once no drag item is still active, which happens only through accepted
            // drops.
            int remainingMatches = dragItems.Where(item => item.active).ToList().Count;

            if (remainingMatches <= 0)
            {
                SetBlocker(true);
                // Blocks input and flags the task manager as animating before the delayed end
                // sequence.
                taskManager.SetAnimating(true);

                StartCoroutine(EndTaskSeq());
            }
        }

        private IEnumerator EndTaskSeq()
        {
            taskManager.StopTimer();

            yield return new WaitForSeconds(settings.endTaskDelay);

            questionPanel.SetActive(false);
            dragParent.gameObject.SetActive(false);
            dropZoneParent.gameObject.SetActive(false);

            // With no feedback text the task ends at once; otherwise the feedback and end button
            // wait for the player.
            if (Tools.IsNullOrEmpty(usedDataSet.feedbackText))
            {
                EndTask();
            }
            else
            {
                ShowFeedbackText(true);
                ShowEndTaskButton(true);
            }
        }


        public void ShowFeedbackText(bool enable)
        {
            if (feedbackpanel != null)
            {
                feedbackpanel.SetActive(enable);
            }

            if (enable && feedbackTxt != null)
            {
                feedbackTxt.text = usedDataSet.feedbackText;
            }
        }

        private void ShowEndTaskButton(bool enable)
        {
            if (endTaskButton != null)
            {
                endTaskButton.gameObject.SetActive(enable);
            }
        }

        public void EndTaskButtonClicked()
        {
            taskManager.PlayClickSfx();

            EndTask();
        }


        private void EndTask()
        {
            CalculateScore();

            taskManager.TaskCompleted(currentScore, totalScore);
        }

        private void CalculateScore()
        {
            // Starts at -1 so the first zone is position 0 after the increment.
            int zoneIndex = -1;

            foreach (var dropZone in dropZoneItems)
            {
                zoneIndex++;

                // A zone is correct when the item in it was built from the same answer entry.
                // Example: a zone with matchId 2 holding the item with matchId 2 adds
                // correctPoints at an even position or correctAltPoints at an odd one.
                bool dropZoneIsCorrect = dropZone.matchId == dropZone.childItem.matchId;

                // Writes the result back into the answer entry the zone was built from.
                usedDataSet.answers[dropZone.matchId - 1].isCorrect = dropZoneIsCorrect;

                if (dropZoneIsCorrect)
                {
                    currentScore += Number.IsEven(zoneIndex) ? settings.correctPoints : settings.correctAltPoints;
                }
            }
        }



        private bool CheckMatch(DragItem dragItem, DropZoneItem dropZoneItem)
        {
            return dragItem.matchId == dropZoneItem.matchId;
        }


        public void ClearDragItems()
        {
            foreach (DragItem dragItem in dragItems)
            {
                if (dragItem != null)
                {
                    dragItem.Remove();
                }
            }

            dragItems.Clear();
        }

        public void ClearDropZoneItems()
        {
            foreach (DropZoneItem dropZoneItem in dropZoneItems)
            {
                if (dropZoneItem != null)
                {
                    dropZoneItem.Remove();
                }
            }

            dropZoneItems.Clear();
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }


        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        private void CheckReferences()
        {
            // Runs from Construct so items already under the parents are collected and later
            // removed by the Clear methods.
            this.dragItems = dragParent.GetComponentsInChildren<DragItem>().ToList();
            this.dropZoneItems = dropZoneParent.GetComponentsInChildren<DropZoneItem>().ToList();
        }


        public class Factory : PlaceholderFactory<TaskDragUI> { }
    }
}
