/*
 * Runs the mentor selection screen. PrepareAndShow builds one card for each mentor set in
 * MentorManager, clears any earlier pick, stores the action to run afterwards and shows the panel.
 * Cards report picks to ItemSelected, which shows that mentor's localized welcome line and the OK
 * button. OkButtonClicked blocks input, commits the choice to MentorManager and starts
 * CompletedSeq. CompletedSeq shows a closing line, waits the configured delay, hides the panel and
 * invokes the stored action. The cards read currentMentorSelectItem to ignore a repeated pick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenject;

namespace Template.Bullying
{
    public class MentorSelectUI : MonoBehaviour
    {
        public Transform mentorItemParent;

        public DialogueItem mentorDialogue;
        public DialogueItem playerDialogue;

        public Button okButton;
        public Helpers.ClearChildren clearItems;
        public ToggleGroup toggleGroup;

        public List<MentorSelectItem> mentorSelectItems = new List<MentorSelectItem>();
        public GameObject interactionBlocker;

        [HideInInspector] public MentorSelectItem currentMentorSelectItem;

        NextAction nextAction;

        public UnityEvent clickSfx;

        [Serializable] public class Settings
        {
            public bool debugOn;
            public GameObject mentorSelectItemPrefab;
            public string clickSfx;
            public float completedDelay;
            public string completedMentorDialogueLocaleKey;
        }
        public Settings settings;

        MentorManager mentorManager;
        AvatarManager avatarManager;
        Template.Helpers.Localization localization;
        MentorSelectItem.Factory mentorSelectItemFactory;

        [Inject]
        public void Construct(Settings settings, MentorManager mentorManager, 
            AvatarManager avatarManager, Template.Helpers.Localization localization, 
            MentorSelectItem.Factory mentorSelectItemFactory)
        {
            this.settings = settings;
            this.mentorManager = mentorManager;
            this.avatarManager = avatarManager;
            this.localization = localization;
            this.mentorSelectItemFactory = mentorSelectItemFactory;

            // Picks up any cards already placed under mentorItemParent, so they are tracked before
            // the first rebuild.
            CheckReferences();
        }

        public void PrepareAndShow(NextAction nextAction)
        {
            if(settings.debugOn) Debug.Log("Show Mentor selection");

            // The cards are rebuilt first. Then any earlier pick is dropped, and the OK button and
            // mentor dialogue are hidden until a new pick is made.
            CreateItems(); ResetSelection();

            SetNextAction(nextAction);

            UpdatePlayerDialogue(avatarManager.ReturnCurrentAvatarSprite());

            ShowPanel(true);
            SetInteraction(true);
        }

        public void CreateItems(bool clear = true)
        {
            if (clear) ClearItems();
            
            // One card is created per set, in list order. Duplicate entries give duplicate cards.
            foreach(MentorSet element in mentorManager.settings.mentorSets)
            {
                CreateItem(element);
            }
        }

        public void CreateItem(MentorSet mentorSet)
        {
            MentorSelectItem item = mentorSelectItemFactory.Create();
            Template.Helpers.Tools.PositionToParent(item.transform, mentorItemParent, 1f);

            item.UpdateItem(mentorSet);
            item.UpdateToggleGroup(toggleGroup);

            // MentorSelectItem.OnValueChanged compares against this GameObject name, so it must
            // match the set name.
            item.gameObject.name = mentorSet.name;

            mentorSelectItems.Add(item);
        }

        public void ResetSelection()
        {
            currentMentorSelectItem = null;

            ShowOkButton(false); ShowMentorDialogue(false);
        }

        public void SetNextAction(NextAction nextAction)
        {
            this.nextAction = nextAction;
        }

        public void ItemSelected(MentorSelectItem mentorSelectItem)
        {
            if(settings.debugOn) Debug.Log("Selected: " + mentorSelectItem.mentorSet.name);

            // The click sound plays only when a pick already exists. The first pick is silent here
            // because currentMentorSelectItem is still null.
            if(currentMentorSelectItem) clickSfx?.Invoke();
                
            currentMentorSelectItem = mentorSelectItem;

            UpdateMentorDialogue(localization.Txt(mentorSelectItem.mentorSet.welcomeLocaleKey),
                mentorSelectItem.mentorSet.dialogueSprite);

            ShowMentorDialogue(true);
            ShowOkButton(true);
        }

        public void UpdatePlayerDialogue(Sprite sprite)
        {
            if (playerDialogue != null) playerDialogue.UpdateAvatarImage(sprite);
        }

        public void UpdateMentorDialogue(string text, Sprite sprite)
        {
            mentorDialogue.UpdateDialogueTxt(text);
            mentorDialogue.UpdateAvatarImage(sprite);
        }

        public void OkButtonClicked()
        {
            SetInteraction(false);

            // This needs a current pick. The OK button is only shown after ItemSelected has set
            // one.
            mentorManager.SelectMentor(currentMentorSelectItem.mentorSet.name);

            clickSfx?.Invoke();

            playerDialogue.Show(false); ShowOkButton(false);

            // The coroutine is started by its name as a string, so renaming CompletedSeq requires
            // changing this string too.
            StartCoroutine("CompletedSeq");
        }

        IEnumerator CompletedSeq()
        {
            mentorDialogue.UpdateDialogueTxt(localization.Txt(
                settings.completedMentorDialogueLocaleKey));

            yield return new WaitForSeconds(settings.completedDelay);

            // The interaction blocker stays on after the panel hides. The next PrepareAndShow
            // turns it off again.
            ShowPanel(false);

            if(nextAction != null) nextAction.InvokeAction();
        }

        public void ShowPanel(bool enable) => gameObject.SetActive(enable);

        public void ShowMentorDialogue(bool enable)
        {
            if (mentorDialogue != null) mentorDialogue.Show(enable);
        }

        public void ShowOkButton(bool enable)
        {
            if (okButton != null) okButton.gameObject.SetActive(enable);
        }

        public void SetInteraction(bool enable)
        {
            // The blocker works in reverse: enabling interaction deactivates it.
            if (interactionBlocker != null) interactionBlocker.SetActive(!enable);
        }

        void ClearItems()
        {
            // The tracked list is emptied together with the clearItems call, so CreateItems
            // appends to an empty list.
            clearItems.Clear(); mentorSelectItems.Clear();
        }

        void CheckReferences()
        {
            mentorSelectItems = Template.Helpers.Tools.ReturnChildListMonoBehaviour<MentorSelectItem>(mentorItemParent);
        }
    }
}
