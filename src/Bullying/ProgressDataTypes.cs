/*
 * Holds a player's saved state and the tree of unit and lesson progress, and moves items through
 * availability states. PlayerData wraps identity, access token, details and a UserSavedData
 * holder, and its custom data and progress are reached through its setters and getters.
 * ProgressData keeps an ordered list of units, each with an ordered list of lessons, and unlocking
 * walks these lists by position rather than by id. Every state change goes through ProgressUpdate,
 * which stores enum names as strings and never overwrites a completed item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Template.Bullying
{
    [Serializable]
    public class PlayerData
    {
        public Helpers.Identification identification;
        public UserDetails userDetails;
        public string accessToken;
        /// <summary>
        /// Created with the object so SetUserCustomData and SetProgressData can write into it
        /// without a null check.
        /// </summary>
        public UserSavedData userSavedData = new UserSavedData();

        public void SetIdentification(Helpers.Identification identification)
        {
            this.identification = identification;
        }

        public void SetAccessToken(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public void SetUserDetails(UserDetails userDetails)
        {
            this.userDetails = userDetails;
        }

        public void SetUserCustomData(UserCustomData userCustomData)
        {
            userSavedData.userCustomData = userCustomData;
        }

        public void SetProgressData(ProgressData progressData)
        {
            this.userSavedData.progressData = progressData;
        }

        public UserCustomData GetUserCustomData()
        {
            return this.userSavedData.userCustomData;
        }

        public ProgressData GetProgressData()
        {
            return this.userSavedData.progressData;
        }
    }

    [Serializable]
    public class ProgressData
    {
        public List<UnitProgress> units = new List<UnitProgress>();
        /// <summary>
        /// Id of the unit treated as current; within this code only MakeNextUnitAvailable changes
        /// it, and only when setCurrentNodeId is true.
        /// </summary>
        public int currentUnitId;

        /// <summary>
        /// Linear search by unitId that returns null when the list is null or no unit matches, and
        /// the first match if ids repeat.
        /// </summary>
        public UnitProgress ReturnNodeById(int unitId)
        {
            if (this.units == null)
                return null;

            return this.units.FirstOrDefault(item => item.unitId == unitId);
        }

        public bool MakeNextUnitAvailable(UnitProgress currentNode, bool setCurrentNodeId, bool makeFirstGameAvailable, bool useStopNode = false, int stopNodeIndex = 0)
        {
            // Position after currentNode; IndexOf gives -1 when currentNode is not in the list, so
            // index becomes 0 and the first unit is unlocked.
            int index = this.units.IndexOf(currentNode) + 1;
            // Without a stop node the bound is the list end, and with one it is stopNodeIndex.
            // Example: with five units and current at position 2, index is 3 and that unit is
            // unlocked, but with stopNodeIndex 3 the check fails, the log runs and false is
            // returned.
            if ((!useStopNode && index < this.units.Count) || (useStopNode && index < stopNodeIndex))
            {
                UnitProgress unit = this.units[index];
                if (unit != null)
                {
                    ProgressUpdate.UpdateUnitState(unit, Template.Helpers.ItemState.available);
                    if (setCurrentNodeId)
                        this.currentUnitId = unit.unitId;
                    // Opens only the first lesson, and only when the unit has lessons.
                    if (makeFirstGameAvailable && unit.lessons.Any())
                        ProgressUpdate.UpdateLessonState(unit.lessons[0], Template.Helpers.ItemState.available);
                    return true;
                }
            }
            else
                UnityEngine.Debug.Log("Reached last/stop unit index: " + index);
            return false;
        }

        public bool MakeNextLessonAvailable(
          LessonProgress lesson,
          UnitProgress unit)
        {
            // Same positional step as for units, bounded by the lesson count, so a lesson not in
            // the list yields index 0. currentUnitId is left unchanged, and false means the unit's
            // last lesson was passed.
            int index = unit.lessons.IndexOf(lesson) + 1;
            if (index < unit.lessons.Count)
            {
                LessonProgress nextLesson = unit.lessons[index];
                if (nextLesson != null)
                {
                    ProgressUpdate.UpdateLessonState(nextLesson, Template.Helpers.ItemState.available);
                    return true;
                }
            }
            return false;
        }
    }

    public static class ProgressUpdate
    {
        public static void UpdateLessonState(
          LessonProgress lesson,
          Template.Helpers.ItemState newGameState)
        {
            // Completed is terminal, so a completed lesson keeps its state whatever newGameState
            // is. States are compared as enum names, so gameState must hold exactly those strings
            // to match.
            if (lesson == null || lesson.gameState == Template.Helpers.ItemState.completed.ToString())
                return;
            lesson.gameState = newGameState.ToString();
        }

        public static void UpdateUnitState(
          UnitProgress unit,
          Template.Helpers.ItemState newNodeState)
        {
            // Same rule as for lessons: a completed unit is never moved to another state.
            if (unit == null || unit.unitState == Template.Helpers.ItemState.completed.ToString())
                return;
            unit.unitState = newNodeState.ToString();
        }
    }

    /// <summary>
    /// Wraps progressData under a named field; the empty constructor allows creation without
    /// arguments.
    /// </summary>
    [Serializable]
    public class RootProgressData
    {
        public ProgressData progressData;

        public RootProgressData()
        {
        }

        public RootProgressData(
          ProgressData progressData)
        {
            this.progressData = progressData;
        }
    }

    [Serializable]
    public class UnitProgress
    {
        public int unitId;
        public string unitState;
        public List<LessonProgress> lessons = new List<LessonProgress>();
        public string bonusType;

        public LessonProgress ReturnLessonById(int lessonId)
        {
            return this.lessons.FirstOrDefault(lesson => lesson.lessonId == lessonId);
        }

        public int Level()
        {
            return Template.Helpers.Number.Digit(this.unitId, 3);
        }

        public int CategoryId()
        {
            // Builds a two-digit value: the result of Digit at position 2 becomes the tens and
            // that at position 1 the ones, so results of 4 and 7 give 47.
            return Template.Helpers.Number.Digit(this.unitId, 1) + Template.Helpers.Number.Digit(this.unitId, 2) * 10;
        }
    }

    [Serializable]
    public class LessonProgress
    {
        public int lessonId;
        public string gameState;
        public float stars;

        public int Level()
        {
            // Lesson ids use other digit positions than unit ids: level comes from position 1 and
            // category from position 2 alone.
            return Template.Helpers.Number.Digit(this.lessonId, 1);
        }

        public int CategoryId()
        {
            return Template.Helpers.Number.Digit(this.lessonId, 2);
        }
    }
}
