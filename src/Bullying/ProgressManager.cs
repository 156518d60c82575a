/*
 * Keeps the current ProgressData in memory and applies a finished lesson's score to it.
 * LoadProgressData must run before UpdateProgressFromScore, which otherwise logs a warning and
 * does nothing. The update finds the node, then the lesson inside it, and keeps the higher star
 * count. Depending on the Settings flags, it then marks the lesson completed and unlocks the next
 * one, and marks the node completed after its last lesson.
 */
using System.Linq;
using Template.Helpers;
using Zenject;
using UnityEngine;
using Template.Bullying;

namespace Template.Bullying
{
    public class ProgressManager
    {
        ProgressData progressData;

        Settings settings;
        CommManager commManager;

        [Inject]
        public void Construct(
            Settings settings,
            CommManager commManager
        )
        {
            this.settings = settings;
            this.commManager = commManager;
        }

        public void LoadProgressData(ProgressData progressData)
        {
            this.progressData = progressData;
        }

        public ProgressData ReturnProgressData()
        {
            return this.progressData;
        }

        /// <summary>
        /// update progressData with score after end of current game/unit
        /// </summary>
        public void UpdateProgressFromScore(int selectedNodeId, int selectedLessonId, int newStars, UserDataManager userDataManager)
        {
            if (progressData == null)
            {
                Debug.LogWarning("progressData not exist");
                return;
            }

            //get UnitProgress by id from selectedProgress NodeId
            var selectedUnitProgress = progressData.ReturnNodeById(selectedNodeId);
            // A missing node or lesson stops the update before any field changes.
            if (selectedUnitProgress == null)
            {
                Debug.LogWarning(selectedNodeId + " node not exists in progressData");
                return;
            }

            //get LessonProgress by id from the selected unit progress
            var selectedGameProgress = selectedUnitProgress.ReturnLessonById(selectedLessonId);
            if (selectedGameProgress == null)
            {
                Debug.LogWarning(selectedLessonId + " game not exists in progressData");
                return;
            }

            if (settings.debugOn) Debug.Log("nodeId: " + selectedNodeId + " lessonId: " + selectedLessonId + " new stars: " + newStars + " , previous score: " + selectedGameProgress.stars);

            //update only better score
            if (selectedGameProgress.stars < newStars)
            {
                // Stars only rise: stored 2 and new 1 keeps 2, stored 2 and new 3 stores 3, and
                // equal values leave it as is.
                selectedGameProgress.stars = newStars;
            }

            // Completion does not depend on the star count, so even 0 new stars completes the
            // lesson and unlocks the next.
            if (settings.lessonProgress)
            {
                //always set to completed if it's the current game progress
                ProgressUpdate.UpdateLessonState(selectedGameProgress, ItemState.completed);
                progressData.MakeNextLessonAvailable(selectedGameProgress, selectedUnitProgress);
            }

            if (settings.nodeProgress)
            {
                //update unit when its last game is completed
                if (selectedGameProgress == selectedUnitProgress.lessons.Last())
                {
                    // Reached only when the lesson is, by reference, the final entry in lessons,
                    // so only finishing the unit's last lesson completes the node.
                    ProgressUpdate.UpdateUnitState(selectedUnitProgress, ItemState.completed);
                }
            }
        }

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;

            /// <summary>
            /// Both progress flags default to off, in which case only the star count is updated.
            /// </summary>
            public bool lessonProgress = false;
            public bool nodeProgress = false;

            //for end of DB
            public bool useStopNode = false;
            public int stopNodeIndex;
        }
    }
}
