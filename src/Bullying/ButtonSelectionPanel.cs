/*
 * A Unity panel that keeps a list of selection buttons, fills their stored captions from text
 * descriptions, writes those captions into text meshes, and reports button clicks to the scene
 * state manager as player events. Zenject injects the services through Construct. The settings
 * choose whether the caption refresh runs in Construct, Awake or OnEnable. InitButtonTexts changes
 * only the stored captions, so UpdateButtonTexts has to run after it before the screen shows the
 * new text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class ButtonSelectionPanel : MonoBehaviour
    {
        public List<SelectionButtonText> selectionButtons = new List<SelectionButtonText>();
        public Settings settings = new Settings();

        Localization localization;
        GameManager gameManager;
        SceneStateManager sceneStateManager;
        AudioManager audioManager;

        //-------------------------------------------------
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            /// <summary>
            /// Picks the one lifecycle step that calls UpdateButtonTexts; the other steps skip the
            /// refresh.
            /// </summary>
            public FlowStep updateTextStep;

            public string playerEventButtonClick;
            public string playerEventCloseButtonClick;
        }

        //-------------------------------------------------
        [Inject]
        public void Construct(Localization localization, GameManager gameManager, SceneStateManager sceneStateManager, AudioManager audioManager)
        {
            this.localization = localization;
            this.gameManager = gameManager;
            this.sceneStateManager = sceneStateManager;
            this.audioManager = audioManager;

            if (settings.updateTextStep == FlowStep.Construct)
                UpdateButtonTexts();
        }

        //-------------------------------------------------
        public void Show(bool enable)
        {
            this.gameObject.SetActive(enable);
        }

        //-------------------------------------------------
        void Awake()
        {
            if (settings.updateTextStep == FlowStep.Awake)
                UpdateButtonTexts();
        }

        //-------------------------------------------------
        void OnEnable()
        {
            // With OnEnable chosen, the captions are written again every time the panel is
            // activated, including through Show(true).
            if (settings.updateTextStep == FlowStep.OnEnable)
                UpdateButtonTexts();
        }

        //-------------------------------------------------
        public void InitButtonTexts(List<TextDescription> textDescriptions)
        {
            foreach (TextDescription textDescription in textDescriptions)
            {
                if (textDescription != null)
                {
                    // Find any selection buttons matching the text description
                    SelectionButtonText foundItem = selectionButtons.FirstOrDefault(item => item.description == textDescription.description);
                    if (foundItem != null)
                    {
                        foundItem.captionText = textDescription.text;
                    }
                }
            }
        }

        //-------------------------------------------------
        public void UpdateButtonTexts()
        {
            foreach (SelectionButtonText selectionButton in selectionButtons)
            {
                // Null entries in the list are skipped instead of throwing.
                if (selectionButton != null)
                {
                    Tools.UpdateText(selectionButton.textMesh, selectionButton.captionText);
                }
            }
        }

        //------------------------------------------------
        public void ButtonClicked(string value)
        {
            if (settings.debugOn)
                Debug.Log("Selection button: " + value);

            // The manager is null until injection has run, so a click before Construct sends no
            // event.
            if (sceneStateManager != null)
            {
                // The clicked button's value is sent with the configured event name, while the
                // close event sends only its name.
                sceneStateManager.PlayerEvent(settings.playerEventButtonClick, value);
            }
        }

        //------------------------------------------------
        public void CloseButtonClicked()
        {
            if (settings.debugOn)
                Debug.Log("Button Selection Panel Close button clicked");

            if (sceneStateManager != null)
            {
                sceneStateManager.PlayerEvent(settings.playerEventCloseButtonClick);
            }
        }
    }
}
