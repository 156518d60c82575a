/*
 * Builds a weighted pool of characters from a JSON resource that lists each character with a
 * percentage, and draws random characters from it. InitPercentages reads and parses the list into
 * the shared static fields, then fills the pool with one copy of each character per tenth of a
 * percent. RandomCharacter loads the default resource the first time it is needed and picks a
 * uniform index into the pool, so characters with more copies come up more often. Both fields are
 * static and shared by every caller.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public static class CharacterGenerator
    {
        /// <summary>
        /// Parsed entries. This stays null when the file is missing, so every RandomCharacter call
        /// tries to load it again.
        /// </summary>
        public static List<CharacterPercentage> characterPercentageList;
        /// <summary>
        /// Holds each character repeated by its weight. It is rebuilt on every successful parse and
        /// left as it was when parsing yields null.
        /// </summary>
        public static List<char> characterPool;
        public static void InitPercentages(bool debug)
        {
            InitPercentages("Text/character_percentages", debug);
        }
        public static void InitPercentages(string filePath, bool debug)
        {
            string json = Tools.LoadResourceTextAsset(filePath);
            if (!string.IsNullOrEmpty(json))
            {
                if (debug)
                {
                    Debug.Log("Loaded character percentages json:\n" + json);
                }
                characterPercentageList = JsonConvert.DeserializeObject<List<CharacterPercentage>>(json);
                if (characterPercentageList != null)
                {
                    var proportions = characterPercentageList.Select(p => p.percentage).ToArray();
                    int[] numbersByProportions = new int[characterPercentageList.Count];

                    for (int i = 0; i < characterPercentageList.Count; i++)
                    {
                        // Ten copies per percent, rounded: 8.2 gives 82 copies and 0.04 gives 0,
                        // so a character that rounds to 0 is never drawn.
                        numbersByProportions[i] = (int)Mathf.Round(proportions[i] * 10);
                    }
                    characterPool = new List<char>();
                    for (int i = 0; i < characterPercentageList.Count; i++)
                    {
                        for (int j = 0; j < numbersByProportions[i]; j++)
                        {
                            characterPool.Add(characterPercentageList[i].character);
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Error loading json to Character Percentage List");
                }
            }
            else
            {
                Debug.LogWarning(filePath + " not found");
            }

        }
        public static char RandomCharacter()
        {
            if (characterPercentageList == null || !(characterPercentageList.Any()))
            {
                InitPercentages(false);
            }
            if (characterPool == null)
            {
                // A space is returned when no pool has ever been built.
                return ' ';
            }
            // Random.Range with int bounds excludes the upper one, so any index from 0 to Count -
            // 1 can be picked.
            return characterPool[UnityEngine.Random.Range(0, characterPool.Count)];
        }
        public static List<char> ReturnCharacterList()
        {
            // Requires a loaded list, so InitPercentages or RandomCharacter must have run first.
            return characterPercentageList.Select(item => item.character).ToList();
        }
        public class CharacterPercentage
        {
            public char character;

            public float percentage;

            public float proportion;

            public CharacterPercentage()
            {

            }
            public CharacterPercentage(char letter, float percentage, float proportion)
            {
                this.character = letter;
                this.percentage = percentage;
                this.proportion = proportion;
            }
        }
    }
}
