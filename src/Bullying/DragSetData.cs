/*
 * Describes a drag-and-match task: a question plus items that pair side A text with side B text or
 * an image, each item carrying feedback text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Template.Bullying
{
    [Serializable]
    public class MatchingItem
    {
        public string sideAText;
        public string sideBText;
        public string sideBImage;
        public string feedbackText;
        /// <summary>
        /// isCorrect and playerAnswer are excluded from serialization, so they are never read from
        /// or written with the task data.
        /// </summary>
        [NonSerialized]
        public bool isCorrect;
        [NonSerialized]
        public string playerAnswer;
    }

    [Serializable]
    public class DragSet : TaskGenericType
    {
        public string questionText;
        public List<MatchingItem> answers = new List<MatchingItem>();
    }
}
