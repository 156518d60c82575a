/*
 * Shows a named dialogue as a timed sequence of speech-bubble items in a scrolling panel. A set is
 * looked up through the dialogue manager and the panel is cleared. The set's background, music,
 * blocker and buttons are then applied, and a coroutine adds one item per entry with delays
 * between them before showing the OK button. Clicking OK, or Skip (which stops the coroutine
 * first), hides the panel, restores the earlier music when asked and runs the stored next action.
 * The current set, next action and saved music are fields shared by these steps, so starting a new
 * set replaces them.
 */
using System.Collections;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying {
    public class DialogueUI : MonoBehaviour {
        /// <summary>
        /// Injected through Construct, replacing the inspector instance. The three delays are
        /// fallbacks used when a set or item has no positive override. The two avatar keys decide
        /// which items use the player's or the mentor's sprite.
        /// </summary>
        [System.Serializable]
        public class Settings {
            public bool debugOn;
            public GameObject dialogueItemPrefab;
            public string clickSfx;
            public bool playNewItemSfx;
            public string defaultNewDialogueItemSfx;
            public float defaultStartDelay;
            public float nextItemDefaultDelay;
            public float defaultEndDelay;
            public string userAvatar;
            public string mentorAvatar;
            public Sprite userSpeechBubble;
            public Sprite otherSpeechBubble;
        }
        public ScrollRect scrollRect;
        public Image background;
        public Transform contentParent;
        public Transform buttonParent;
        public Button okButton;
        public Button skipButton;      
        public GameObject blocker;
        public Settings settings = new Settings();
        
        /// <summary>
        /// Cached from contentParent by CheckReferences during injection.
        /// </summary>
        RectTransform contentRect;
        /// <summary>
        /// Rebuilt from contentParent's children when clearing, then appended to as items are
        /// created.
        /// </summary>
        List<DialogueItem> dialogueItems = new List<DialogueItem>();
        DialogueSet currentDialogueSet;
        DialogueItemSet currentItemSet;
        NextAction nextAction;
        Direction currentDirection = Direction.left;
        /// <summary>
        /// Whether OkButtonClicked should restore prevMusic; set for each dialogue by
        /// CreateDialogueSet.
        /// </summary>
        bool playPrevMusic;
        /// <summary>
        /// Clip that was playing when the last set with its own music began; it keeps that value
        /// across later sets that have no music.
        /// </summary>
        AudioClip prevMusic;

        //Injects
        DialogueManager dialogueManager;
        AvatarManager avatarManager;
        MentorManager mentorManager;
        AudioManager audioManager;
        Localization localization;
        DialogueItem.Factory dialogueItemFactory;
        //End of injects


        #region Base

        [Inject]
        public void Construct(Settings settings, DialogueManager dialogueManager, AvatarManager avatarManager, MentorManager mentorManager, AudioManager audioManager, Localization localization, DialogueItem.Factory dialogueItemFactory)
        {
            this.settings = settings;
            this.dialogueManager = dialogueManager;
            this.avatarManager = avatarManager;
            this.mentorManager = mentorManager;
            this.audioManager = audioManager;
            this.localization = localization; 
            this.dialogueItemFactory = dialogueItemFactory; 
            // CheckReferences reads contentParent here, so that field must already be assigned in
            // the inspector when injection runs.
            CheckReferences();
        }

        /// <summary>
        /// Removes all items and hides both buttons; hiding the OK button also moves it back out of
        /// contentParent.
        /// </summary>
        public void Clear()
        {
            ClearDialogueItems();
            ShowOkButton(false);
            ShowSkipButton(false);
        }
        
        public void ClearDialogueItems()
        {
            // Reads the DialogueItem children of contentParent, so the list matches what is on
            // screen before each item is removed; null entries are skipped.
            dialogueItems = Tools.ReturnChildListMonoBehaviour<DialogueItem>(contentParent);           
            foreach (DialogueItem item in dialogueItems)
            {
                if(item!=null)item.Remove();            
            }
            dialogueItems.Clear();
        }

        /// <summary>
        /// Looks the set up by name; an unknown name does nothing, otherwise every option is passed
        /// through unchanged.
        /// </summary>
        public void CreateDialogue(string name, NextAction nextAction = null, bool showSkipButton = false, bool playPrevMusic = true, bool showBlocker = true, bool clearPrevious = true)
        { 
            DialogueSet dialogueSet = dialogueManager.ReturnDialogueSet(name);
            if(dialogueSet!=null)CreateDialogueSet(dialogueSet, nextAction, showSkipButton, playPrevMusic, showBlocker, clearPrevious);
        }

        public void CreateDialogueSet(DialogueSet dialogueSet, NextAction nextAction = null, bool showSkipButton = false, bool playPrevMusic = true, bool showBlocker = true, bool clearPrevious = true) {           
            currentDialogueSet = dialogueSet;
            if (currentDialogueSet == null) {
                Debug.LogWarning ("DialogueSet: " + this.name + " missing");
                return;
            }
            if(settings.debugOn)Debug.Log("Create DialogueSet: "+dialogueSet.name);
            // Clearing comes first so the old items and OK button are gone before the new set's
            // state is applied.
            if(clearPrevious)Clear();           
            UpdateBackground(currentDialogueSet.background);
            SetNextAction(nextAction);
            this.playPrevMusic = playPrevMusic;
            // Must run after currentDialogueSet is assigned, since it reads that set's music.
            CheckMusic();
            ShowBlocker(showBlocker);          
            // The panel is activated before the coroutine starts, because Unity cannot start a
            // coroutine on an inactive GameObject.
            ShowPanel(true);
            if(showSkipButton)ShowSkipButton(true);            
            // Started by name so SkipButtonClicked can stop it with StopCoroutine using the same
            // string; a sequence still running for the previous set is stopped first.
            StopCoroutine("CreateDialogueSeq");
            StartCoroutine("CreateDialogueSeq");
        }

        /// <summary>
        /// Disables the Image when no sprite is given, so a set without a background shows none.
        /// </summary>
        public void UpdateBackground(Sprite sprite) {
            background.enabled = sprite != null;
            background.UpdateSprite (sprite);
        }
        
        public void SetNextAction(NextAction nextAction) {
            this.nextAction = nextAction;
        }

        /// <summary>
        /// Only a set with music saves the current clip as prevMusic. The saved clip is stored even
        /// when music is off, but the new track only starts when music is enabled in the sound
        /// settings.
        /// </summary>
        public void CheckMusic() {                 
                if (!currentDialogueSet.music.IsNullOrEmpty()) {
                    prevMusic = audioManager.musicSource.clip;
                    if (audioManager.soundSettings.musicOn) {
                        audioManager.SelectAndStartMusic(false, currentDialogueSet.music);
                    }
                }
        }

        IEnumerator CreateDialogueSeq() {
            // A non-positive override falls back to the setting: an overrideStartDelay of 0 waits
            // defaultStartDelay seconds.
            yield return new WaitForSeconds(currentDialogueSet.overrideStartDelay > 0 ? currentDialogueSet.overrideStartDelay : settings.defaultStartDelay);
            foreach(DialogueItemSet item in currentDialogueSet.dialogueItems) {
                if (item != null) {
                    CreateDialogueItem(item, settings.playNewItemSfx);
                    // Forcing a canvas update lays out the new item before scrolling, so the
                    // scroll reaches the real bottom.
                    Canvas.ForceUpdateCanvases();
                    scrollRect.ScrollToBottom();
                    // The step delay uses the item's override, then the set's, then the default,
                    // each only when above zero. For example, an item value of 0 and a set value
                    // of 1.5 wait 1.5 seconds, and both at 0 wait nextItemDefaultDelay.
                    yield return new WaitForSeconds(item.overrideStepDelay > 0 ? item.overrideStepDelay : currentDialogueSet.overrideStepDelay > 0 ? currentDialogueSet.overrideStepDelay : settings.nextItemDefaultDelay);
                }
            }
            // Skip is hidden once every item has been shown, since nothing is left to skip.
            ShowSkipButton(false);
            yield return new WaitForSeconds(currentDialogueSet.overrideEndDelay > 0 ? currentDialogueSet.overrideEndDelay : settings.defaultEndDelay);
            // ShowOkButton moves the button into contentParent, so the extra layout pass and
            // scroll bring it into view below the last item.
            ShowOkButton(true);
            Canvas.ForceUpdateCanvases();
            scrollRect.ScrollToBottom();
        }

        #endregion

        /// <summary>
        /// Builds one bubble from an item entry and appends it to contentParent. It reads
        /// currentDialogueSet for the sound fallback, so a set must be current when playSfx is
        /// true.
        /// </summary>
        public void CreateDialogueItem(DialogueItemSet itemSet, bool playSfx = false) {
            if (itemSet == null) {
                Debug.LogWarning("DialogueItemSet missing");
                return;
            }
            DialogueItem item = dialogueItemFactory.Create();
            item.transform.PositionToParent(contentParent);
           
            SpriteSet avatarSpriteSet = !itemSet.avatar.IsNullOrEmpty() ? dialogueManager.ReturnSpriteSet(itemSet.avatar): null;
            // The sprite comes from the first source that applies: a sprite set registered under
            // the avatar key, the player's current avatar for the user key, the current mentor's
            // dialogue sprite for the mentor key, or none.
            Sprite sprite = avatarSpriteSet != null ? avatarSpriteSet.sprite : itemSet.avatar == settings.userAvatar ?  avatarManager.ReturnCurrentAvatarSprite() : itemSet.avatar == settings.mentorAvatar ? mentorManager.ReturnCurrentMentorSet().dialogueSprite : null;
            // Only the user avatar key puts a bubble on the right with the user bubble sprite;
            // every other speaker goes on the left with otherSpeechBubble.
            Direction direction = itemSet.avatar == settings.userAvatar ? Direction.right : Direction.left;
            item.Init(localization.Txt(itemSet.dialogueLocaleKey), sprite, direction, direction == Direction.right ? settings.userSpeechBubble : settings.otherSpeechBubble);   
            currentItemSet = itemSet;
            currentDirection = direction;
            dialogueItems.Add(item);
            if (playSfx) {
                // The sound key falls through the item override, the set default, then the
                // settings default, skipping empty strings; if all three are empty, an empty key
                // is passed.
                string audioKey = !itemSet.overrideSfx.IsNullOrEmpty() ? itemSet.overrideSfx : !currentDialogueSet.defaultSfx.IsNullOrEmpty() ? currentDialogueSet.defaultSfx : !settings.defaultNewDialogueItemSfx.IsNullOrEmpty() ? settings.defaultNewDialogueItemSfx : "";
                audioManager.PlayEffectClip(0, audioKey);
            }
        }

        void ScrollViewDown() {
            contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, contentRect.anchoredPosition.y + Mathf.Clamp(dialogueItems.Count - 4, 0,999999) * 230);
        }

        /// <summary>
        /// Stops the sequence before finishing, so no further items and no OK button appear, then
        /// runs the same completion steps as OK.
        /// </summary>
        public void SkipButtonClicked() {
            if(settings.debugOn)Debug.Log("Skip dialogue");
            ShowSkipButton(false);
            StopCoroutine("CreateDialogueSeq");
            OkButtonClicked();
        }

        /// <summary>
        /// The panel is hidden before nextAction runs, so an action that opens another dialogue
        /// re-activates it through CreateDialogueSet.
        /// </summary>
        public void OkButtonClicked() {
            if(settings.debugOn)Debug.Log("Dialogue completed");
            audioManager.PlayEffectClip(0, settings.clickSfx);
            ShowOkButton(false);
            ShowPanel(false);
            if (playPrevMusic)PlayPrevMusic();           
            if (nextAction != null)nextAction.InvokeAction();
        }

        /// <summary>
        /// Restores the saved clip only when it differs from the current one, and plays it only
        /// with music enabled; a clip that is already current is left alone.
        /// </summary>
        void PlayPrevMusic(){
            if (prevMusic != null && audioManager.musicSource.clip!= prevMusic) {               
                    audioManager.musicSource.clip=prevMusic;
                    if (audioManager.soundSettings.musicOn)audioManager.musicSource.Play();           
            }
        }

        public void ShowPanel(bool enable) {
            gameObject.SetActive(enable);
        }

        public void ShowOkButton(bool enable) {
            if (okButton != null) {
                // When shown, the button is parented inside the scrolling content after the items;
                // when hidden, it goes back to buttonParent.
                okButton.transform.SetParent(enable ? contentParent : buttonParent);
                okButton.gameObject.SetActive(enable);
            }
        }

        public void ShowSkipButton(bool enable) {
            if (skipButton != null) {
                skipButton.gameObject.SetActive(enable);
            }
        }

        public void ShowBlocker(bool enable) {
            if (blocker != null) {
                blocker.SetActive(enable);
            }
        }

        void CheckReferences() {
            contentRect = contentParent.GetComponent<RectTransform>();
        }

    }
}
