/*
 * Shows a task's intro text and, once OK is pressed, hides itself and starts the play timer;
 * TaskManager and PlayManager are injected by Zenject through Construct.
 */
using UnityEngine;
using Template.Helpers;
using Zenject;
using TMPro;
using UnityEngine.UI;


namespace Template.Bullying
{
    public class IntroTaskPanel : MonoBehaviour
    {
        public TextMeshProUGUI introTxt;
        public Button okButton;

        private TaskManager taskManager;
        private PlayManager playManager;


        #region Construct

        [Inject]
        public void Construct(TaskManager taskManager, PlayManager playManager)
        {
            this.taskManager = taskManager;
            this.playManager = playManager;
        }

        #endregion




        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void UpdateIntroTxt(string introText)
        {
            Tools.UpdateText(introTxt, introText);
        }

        /// <summary>
        /// Plays the click sound, closes the panel, then starts the timer, so timing begins only
        /// after the player dismisses the intro.
        /// </summary>
        public void OkButtonClicked()
        {
            taskManager.PlayClickSfx();

            ShowPanel(false);
            playManager.StartTimer();
        }
    }
}
