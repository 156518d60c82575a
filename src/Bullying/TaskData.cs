/*
 * Defines the serializable content of quiz tasks, grouped in TaskSets by task kind. Each set type
 * extends TaskGenericType with shared ids, texts and a time limit and carries its own question
 * list, while MemorySet instead holds one question text with items to match. Fields marked
 * NonSerialized hold per-play state and are left out when the data is serialized.
 */
using MoreLinq;
using System;
using System.Collections.Generic;

namespace Template.Bullying
{
    [Serializable]
    public class TaskSets
    {
        /// <summary>
        /// One list per task kind, each created empty so a new container with no tasks of a kind
        /// gives an empty list rather than null.
        /// </summary>
        public List<TrueFalseSet> trueFalseSets = new List<TrueFalseSet>();
        public List<MultipleChoiceSet> multipleChoiceSets = new List<MultipleChoiceSet>();
        public List<DecisionTreeSet> decisionTreeSets = new List<DecisionTreeSet>();
        public List<MemorySet> memorySets = new List<MemorySet>();
        public List<DragSet> dragSets = new List<DragSet>();
    }

    [Serializable]
    public class TaskGenericType
    {
        /// <summary>
        /// Tag for the set's kind that is excluded from serialization, so it is not restored from
        /// saved data.
        /// </summary>
        [NonSerialized] public string taskTypeSet;
        public int taskId;
        public int levelId;
        public int categoryId;
        public string introText;
        public string feedbackText;
        public int timeLimit;
    }

    [Serializable]
    public class QuestionGenericType
    {
        /// <summary>
        /// The player's answer and whether it was correct are per-play state and are not restored
        /// from saved data.
        /// </summary>
        [NonSerialized] public string playerAnswer;
        [NonSerialized] public bool playerAnswerCorrect;
    }

    // True or false type data

    [Serializable]
    public class TrueFalseSet : TaskGenericType
    {
        public List<TrueFalseQuestion> questions = new List<TrueFalseQuestion>();
    }

    [Serializable]
    public class TrueFalseQuestion : QuestionGenericType
    {
        public string questionText;
        public bool isCorrect;
        public string feedbackText;
    }

    // Multiple choice type data

    [Serializable]
    public class MultipleChoiceSet : TaskGenericType
    {
        public List<MultipleChoiceQuestion> questions = new List<MultipleChoiceQuestion>();
    }

    [Serializable]
    public class MultipleChoiceQuestion : QuestionGenericType
    {
        public string questionText;
        public string questionImage;
        public string feedbackText;
        public List<MultipleChoiceAnswer> answers = new List<MultipleChoiceAnswer>();
    }

    [Serializable]
    public class MultipleChoiceAnswer
    {
        public string answerText;
        /// <summary>
        /// Marks each correct option; nothing here limits how many options in one question carry
        /// it.
        /// </summary>
        public bool isCorrect;
    }

    // Decision tree type data

    [Serializable]
    public class DecisionTreeSet : TaskGenericType
    {
        public List<DecisionTreeQuestion> questions = new List<DecisionTreeQuestion>();
    }

    /// <summary>
    /// Unlike the other question types this one does not extend QuestionGenericType, so it has no
    /// per-play answer fields, and each of its answers carries its own feedback and score.
    /// </summary>
    [Serializable]
    public class DecisionTreeQuestion
    {
        public int questionId;
        public string questionText;
        public List<DecisionTreeAnswer> answers = new List<DecisionTreeAnswer>();
    }

    [Serializable]
    public class DecisionTreeAnswer
    {
        public string answerText;
        public int targetQuestionId;
        public string feedbackText;
        public int answerScore;
    }

    // Memory type data

    [Serializable]
    public class MemorySet : TaskGenericType
    {
        /// <summary>
        /// One prompt for the whole set, with the items held in answers rather than in a question
        /// list.
        /// </summary>
        public string questionText;
        public List<MatchingItem> answers = new List<MatchingItem>();
    }
}
