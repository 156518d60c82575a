/*
 * A selectable unit tile on the level map. Its settings hold ids, a status string, a badge key and
 * task ids. UpdateUnit copies the saved state and bonus type into those settings and then
 * refreshes the view. InitGUI writes the localized unit title, stores the category name, and calls
 * UpdateStatus. UpdateStatus uses LevelManager settings to set the button's interactivity, the
 * status sprite, the text colour and the badge. A click passes the tile to
 * LevelManager.UnitClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace Template.Bullying
{
	public class Unit : MonoBehaviour
    {
        public bool enable;
        public Settings settings = new Settings();

        [Serializable] public class Settings
        {
            public int unitId;
            public int categoryId;
            public int level;
            public string status;
            public string badge;
            public List<int> taskIds = new List<int>();
        }

        public TextMeshProUGUI unitTxt;
        public Image statusImage;
        public Image badgeImage;
        public Button button;

        [HideInInspector] public string categoryName;

        LevelManager levelManager;
        Template.Helpers.Localization localization;

        [Inject]
        public void Construct(LevelManager levelManager, Template.Helpers.Localization localization)
        {
            this.levelManager = levelManager;
            this.localization = localization;
        }

        public void InitGUI()
        {
            UpdateRoomAndCategoryTxt();
            UpdateStatus();
        }

        public void UpdateUnit(UnitProgress unitSavedData, bool updateGUI = true)
        {
            // The status and badge strings are stored exactly as saved. Passing false for
            // updateGUI defers the visual refresh.
            settings.status = unitSavedData.unitState;
            settings.badge = unitSavedData.bonusType;

            if(updateGUI) InitGUI();
        }

        public void UpdateRoomAndCategoryTxt()
        {
            unitTxt.text = localization.Txt(levelManager.settings.ReturnUnitLocaleKey(settings));
            // categoryName is only stored here. It is not shown on the tile.
            categoryName = localization.Txt(levelManager.settings.ReturnCategoryLocaleKey(settings));
        }

        public void UpdateStatus()
        {
            // Only a status equal to the text of UnitStatus.locked disables the button. Any other
            // value, including null, leaves it clickable.
            if (button != null)
                button.interactable = settings.status != UnitStatus.locked.ToString();

            bool isSpecial = settings.categoryId == levelManager.settings.specialCategoryId;
            // For example, with unitBaseRoomKey "R" and unitId 3 the prefix is "R3". If the status
            // has multiple sprites, the key becomes "R3-locked" for a locked unit. Otherwise it
            // stays "R3".
            string spritePrefix = isSpecial ? levelManager.settings.specialCategoryPrefix :
                levelManager.settings.unitBaseRoomKey + settings.unitId;

            Helpers.SpriteSet spriteSet;
            if(levelManager.settings.levelSpriteSettings.HasMultipleSprites(settings.status, isSpecial))
                spriteSet = levelManager.settings.ReturnSpriteSet(spritePrefix + "-" + settings.status);
            else
                spriteSet = levelManager.settings.ReturnSpriteSet(spritePrefix);

            // When the sprite set is missing, the current sprite is kept and only a warning is
            // logged.
            if(spriteSet != null)
                Helpers.Tools.UpdateSprite(statusImage, spriteSet.sprite);
            else Debug.LogWarning("SpriteSet: " + spritePrefix + "-" + settings.status + " not exists");

            // The text colour changes only when the setting is on. Locked units get the inactive
            // colour and every other status gets the active colour.
            if (levelManager.settings.useInactiveTextColor)
                unitTxt.color = settings.status != UnitStatus.locked.ToString() ? levelManager.settings.activeUnitTextColor :
                    levelManager.settings.inActiveUnitTextColor;

            // The badge string is used as a sprite set key. An empty badge hides the badge image.
            badgeImage.gameObject.SetActive(!Helpers.Tools.IsNullOrEmpty(settings.badge));
            if (!Helpers.Tools.IsNullOrEmpty(settings.badge))
            {
                Helpers.SpriteSet badgeSpriteSet = levelManager.settings.ReturnSpriteSet(settings.badge);
                if(badgeSpriteSet != null)
                    Helpers.Tools.UpdateSprite(badgeImage, badgeSpriteSet.sprite);
                else Debug.LogWarning("SpriteSet: " + settings.badge + " not exists");
            }
        }

        public void ButtonClicked()
        {
            levelManager.UnitClicked(this);
        }
    }
}
