/*
 * Shows the player's and the mentor's names and portraits along with a score text. UpdateGUI
 * simply calls the player update and the mentor update in turn, and the score is set separately.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
    public class PlayerGUI : MonoBehaviour
    {
        public TextMeshProUGUI playerNameTxt;
        public TextMeshProUGUI mentorNameTxt;
        public TextMeshProUGUI scoreTxt;
        public Image playerImage, mentorImage;

        [Serializable] public class Settings
        {
        }
        public Settings settings = new Settings();

        [Inject]
        public void Construct()
        {
        }

        /// <summary>
        /// Both halves are refreshed together. Use UpdatePlayer or UpdateMentor to change only one
        /// side.
        /// </summary>
        public void UpdateGUI(string playerName, Sprite playerSprite, string mentorName, Sprite mentorSprite)
        {
            UpdatePlayer(playerName, playerSprite);
            UpdateMentor(mentorName, mentorSprite);
        }

        public void UpdatePlayer(string playerName, Sprite playerSprite)
        {
            playerNameTxt.UpdateText(playerName);
            playerImage.UpdateSprite(playerSprite);
        }

        public void UpdateMentor(string mentorName, Sprite mentorSprite)
        {
            mentorNameTxt.UpdateText(mentorName);
            mentorImage.UpdateSprite(mentorSprite);
        }

        /// <summary>
        /// The score arrives as an already formatted string and is written as given.
        /// </summary>
        public void UpdateScore(string score)
        {
            scoreTxt.UpdateText(score);
        }
    }
}
