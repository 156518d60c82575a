using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// The game's task content: the five kinds of task sets read from the content data file, and
    /// the content images.
    /// </summary>
    public class ContentManager
    {
        public DataManager dataManager;

        TaskSets taskSets;

        [Inject]
        public void Construct(DataManager dataManager)
        {
            this.dataManager = dataManager;
        }

        /// <summary>
        /// Reads the task sets once; later calls keep the loaded sets. Each set is marked with its
        /// type name in taskTypeSet.
        /// </summary>
        public void LoadTaskSets()
        {
            if (taskSets != null)
            {
                return;
            }

            taskSets = dataManager.LoadDataModel<TaskSets>(PathFileType.content);

            if (taskSets == null)
            {
                Debug.LogWarning("Missing content data: " + dataManager.ReturnFilePath(PathFileType.content));
                return;
            }

            MarkTaskType(taskSets.trueFalseSets, "trueFalse");
            MarkTaskType(taskSets.multipleChoiceSets, "multipleChoice");
            MarkTaskType(taskSets.decisionTreeSets, "decisionTree");
            MarkTaskType(taskSets.memorySets, "memory");
            MarkTaskType(taskSets.dragSets, "drag");

            if (dataManager.settings.debugOn)
            {
                Debug.Log("Loaded task sets: " + ReturnAllTasks().Count());
            }
        }

        void MarkTaskType<T>(List<T> sets, string taskTypeSet) where T : TaskGenericType
        {
            if (sets == null)
            {
                return;
            }

            foreach (T set in sets.Where(item => item != null))
            {
                set.taskTypeSet = taskTypeSet;
            }
        }

        /// <summary>
        /// Every set of every type, in the order true/false, multiple choice, decision tree, memory,
        /// drag.
        /// </summary>
        IEnumerable<TaskGenericType> ReturnAllTasks()
        {
            if (taskSets == null)
            {
                return Enumerable.Empty<TaskGenericType>();
            }

            return Enumerable.Empty<TaskGenericType>()
                .Concat(taskSets.trueFalseSets ?? new List<TrueFalseSet>())
                .Concat(taskSets.multipleChoiceSets ?? new List<MultipleChoiceSet>())
                .Concat(taskSets.decisionTreeSets ?? new List<DecisionTreeSet>())
                .Concat(taskSets.memorySets ?? new List<MemorySet>())
                .Concat(taskSets.dragSets ?? new List<DragSet>())
                .Where(item => item != null);
        }

        /// <summary>
        /// The tasks of one category and level; null when the content is missing or holds none.
        /// </summary>
        public List<TaskGenericType> GetTasks(int categoryId, int level)
        {
            LoadTaskSets();

            List<TaskGenericType> tasks = ReturnAllTasks().Where(item => item.categoryId == categoryId && item.levelId == level).ToList();
            return tasks.Any() ? tasks : null;
        }

        /// <summary>
        /// Looks through all five set types; null when no set has the id.
        /// </summary>
        public TaskGenericType ReturnTaskByTaskId(int taskId)
        {
            LoadTaskSets();

            return ReturnAllTasks().FirstOrDefault(item => item.taskId == taskId);
        }

        /// <summary>
        /// A content image from the images folder, named with or without its ".png" extension.
        /// </summary>
        public Sprite ReturnSprite(string spriteName)
        {
            if (Tools.IsNullOrEmpty(spriteName))
            {
                return null;
            }

            return Tools.LoadResourceSprite(dataManager.ReturnFolderPath(PathFolderType.images) + spriteName.Replace(".png", ""));
        }
    }
}
