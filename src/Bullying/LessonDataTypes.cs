/*
 * Serializable tree of lesson content. A root holds LessonData, which lists LevelLessons per
 * level, and each level holds its lessons and its node-to-lesson assignments. LessonAssign links a
 * node to lessons through lessonIds, and both lookups return the first matching entry or null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Template.Bullying
{
    [System.Serializable]
    public class RootLessonData
    {
        public LessonData lessonData = new LessonData();
    }

    [System.Serializable]
    public class LessonData
    {
        public List<LevelLessons> levelLessons = new List<LevelLessons>();
    }

    [System.Serializable]
    public class LevelLessons
    {
        public int level;
        public List<Lesson> lessons = new List<Lesson>();
        public List<LessonAssign> nodeLessonsAssigns = new List<LessonAssign>();

        public Lesson ReturnLessonByLessonId(int lessonId)
        {
            // Returns null when no lesson has this id; with duplicate ids only the first in list
            // order is found.
            return lessons.FirstOrDefault(lesson => lesson.lessonId == lessonId);
        }

        public LessonAssign ReturnLessonAssignByNodeId(int nodeId)
        {
            return nodeLessonsAssigns.FirstOrDefault(lesson => lesson.nodeId == nodeId);
        }
    }

    [System.Serializable]
    public class LessonAssign
    {
        public int nodeId;
        public string nodeTitle;
        public int[] lessonIds;
    }

    [System.Serializable]
    public class Lesson
    {
        public int lessonId;
        public int gameId;
        public int contentId;
        public string[] pages;
    }
}
