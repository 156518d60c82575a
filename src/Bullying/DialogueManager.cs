/*
 * Builds dialogue sets from configured templates: each Return method copies a named set and then
 * rewrites the locale key of its first item from settings prefixes and the caller's values. Unit
 * intro, unit completion and task completion each have their own template name, and a bronze unit
 * result appends an extra warning item. Sprite sets for avatars are passed through from settings.
 */
using Template.Helpers;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace Template.Bullying
{
	public class DialogueManager
	{
        public Settings settings = new Settings();

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        public DialogueSet ReturnDialogueSet(string name)
        {
            // Copies the template so changing keys below never alters the stored set; null when
            // no set has the name.
            DialogueSet dialogueSet = settings.ReturnDialogueSet(name);
            return dialogueSet != null ? new DialogueSet(dialogueSet) : null;
        }

        public DialogueSet ReturnUnitIntroDialogueSet(string unitId, string mentorName)
        {
            // The template named in settings must exist and hold at least one item, because the
            // copy is indexed at 0 directly.
            DialogueSet dialogueSet = ReturnDialogueSet(settings.baseUnitIntroDialogueSetName);
            // Example: prefixes "unit" and "intro", unitId "4" and mentor name "m1" give the key
            // "unit-4-intro-m1".
            dialogueSet.dialogueItems[0].dialogueLocaleKey = settings.baseUnitLocale + "-" + unitId + "-" + settings.baseIntroLocale  + "-" + mentorName;
            return dialogueSet;
        }

        public DialogueSet ReturnUnitCompletedDialogueSet(string unitId, string badgeName, string mentorName)
        {
            DialogueSet dialogueSet = ReturnDialogueSet(settings.baseUnitCompletedDialogueSetName);
            dialogueSet.dialogueItems[0].dialogueLocaleKey = settings.baseUnitLocale + "-" + unitId + "-" + settings.baseCompletedLocale  + "-" + badgeName + "-" + mentorName;

            //IMPORTANT: Updates when bad badge!!!
            if (badgeName == "bronze")
            {
                // The warning item is a clone of the first item, so it keeps that item's avatar,
                // sound and delay and only its key is replaced. Because it is added last, it
                // follows the completion line.
                DialogueItemSet clonedDialogueItemSet = dialogueSet.dialogueItems[0].CloneJson();
                clonedDialogueItemSet.dialogueLocaleKey = settings.warningLowScoreDialogue;
                dialogueSet.dialogueItems.Add(clonedDialogueItemSet);
            }
            return dialogueSet;
        }

        public DialogueSet ReturnTaskCompletedDialogueSet(string scoreDescription)
        {
            DialogueSet dialogueSet = ReturnDialogueSet(settings.baseTaskCompletedDialogueSetName);
            // Random.Range with int bounds excludes the upper bound, so the suffix is 1 or 2, e.g.
            // "task-completed-good-2".
            dialogueSet.dialogueItems[0].dialogueLocaleKey = settings.baseTaskLocale + "-" + settings.baseCompletedLocale + "-" + scoreDescription + "-" + Random.Range(1, 3);
            return dialogueSet;
        }

        public SpriteSet ReturnSpriteSet(string name)
        {
            return settings.avatarImages.ReturnSpriteSet(name);
        }

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public string baseUnitLocale;
            public string baseIntroLocale;
            public string baseCompletedLocale;
            public string baseTaskLocale;
            public string baseUnitIntroDialogueSetName;
            public string baseUnitCompletedDialogueSetName;
            public string baseTaskCompletedDialogueSetName;
            public string warningLowScoreDialogue;
            public SpriteSetList avatarImages = new SpriteSetList();
            public List<DialogueSet> dialogueSets = new List<DialogueSet>();

            public DialogueSet ReturnDialogueSet(string name)
            {
                // Returns null when no set has the name.
                return dialogueSets.FirstOrDefault(item => item.name == name);
            }
        }
    }

    [System.Serializable]
    public class DialogueSet
    {
        public string name;
        public Sprite background;
        public string music;
        public string defaultSfx;
        public float overrideStartDelay;
        public float overrideStepDelay;
        public float overrideEndDelay;
        public List<DialogueItemSet> dialogueItems = new List<DialogueItemSet>();

        public DialogueSet() { }

        public DialogueSet(DialogueSet dialogueSet)
        {
            name = dialogueSet.name;
            background = dialogueSet.background;
            music = dialogueSet.music;
            defaultSfx = dialogueSet.defaultSfx;
            overrideStartDelay = dialogueSet.overrideStartDelay;
            overrideStepDelay = dialogueSet.overrideStepDelay;
            overrideEndDelay = dialogueSet.overrideEndDelay;
            // Scalar fields and the background sprite reference are assigned as they are; only the
            // item list, which callers edit, is cloned.
            dialogueItems = dialogueSet.dialogueItems.CloneJson();
        }
    }

    [System.Serializable]
    public class DialogueItemSet
    {
        public string dialogueLocaleKey;
        public string avatar;
        public string overrideSfx;
        public float overrideStepDelay;
    }
}
