/*
 * Holds the configured mentor sets and remembers which one the player picked. Selection code calls
 * SelectMentor with a mentor name, and later readers get the stored set through
 * ReturnCurrentMentorSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class MentorManager
    {
        public Settings settings = new Settings();
        [Serializable] public class Settings
        {
            public bool debugOn;
            public string defaultMentorName;

            public List<MentorSet> mentorSets = new List<MentorSet>();

            /// <summary>
            /// The lookup is by exact name. When several sets share a name the first one wins, and
            /// when none matches it returns null.
            /// </summary>
            public MentorSet ReturnMentorSet(string name) =>
                mentorSets.FirstOrDefault(item => item.name == name);
        }

        MentorSet currentMentor;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        public void SelectMentor(string name)
        {
            // The set looked up is the one named by Tools.OrDefault applied to the requested name
            // and the configured default name.
            currentMentor = settings.ReturnMentorSet(Helpers.Tools.OrDefault(
                name, settings.defaultMentorName));

            // When no set matches, currentMentor stays null and only a warning is logged, so
            // ReturnCurrentMentorSet returns null until a later call succeeds.
            if (currentMentor == null)
            {
                Debug.LogWarning("Missing MentorSet: " + name);
                return;
            }
        }

        public MentorSet ReturnCurrentMentorSet()
        {
            return currentMentor;
        }
    }
}
