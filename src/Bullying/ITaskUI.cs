/*
 * Contract for a task panel: it is initialised with a TaskManager and parent, gets question data,
 * builds questions, shows or hides, handles answers, and erases.
 */
using UnityEngine;

namespace Template.Bullying
{
    public interface ITaskUI
    {
        void Init(TaskManager taskManager, Transform parentTransform);
        void InitData(TaskGenericType questionData, params object[] parameters);
        void CreateNextQuestion();
        void ShowPanel(bool enable);
        void AnswerClicked(params object[] parameters);
        void Erase();
    }
}
