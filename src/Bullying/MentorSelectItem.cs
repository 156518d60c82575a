/*
 * Shows one mentor card in the selection list: the mentor's full image, a localized description in
 * a sub-text panel, and a toggle. Turning the toggle on calls OnValueChanged, which passes the
 * card to MentorSelectUI.ItemSelected unless that mentor is already the current pick. On mobile
 * platforms the description panel is always shown. Elsewhere it is hidden and appears while the
 * pointer is over the card.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using Zenject;

namespace Template.Bullying
{
    public class MentorSelectItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image mentorImage;
        public Toggle toggle;
        public GameObject subTxtPanel;
        public TextMeshProUGUI subTxt;

        [HideInInspector] public MentorSet mentorSet;

        MentorSelectUI mentorSelectUI;
        Template.Helpers.Localization localization;

        [Inject]
        public void Construct(MentorSelectUI mentorSelectUI, Template.Helpers.Localization localization)
        {
            this.mentorSelectUI = mentorSelectUI;
            this.localization = localization;
        }

        /// <summary>
        /// Every time the card is enabled, its toggle is cleared and the panel goes back to its
        /// platform default.
        /// </summary>
        void OnEnable() => ResetSelection();

        public void ResetSelection()
        {
            toggle?.SetIsOnWithoutNotify(false);

            // Mobile platforms have no pointer hover, so the description starts visible there.
            // Elsewhere it starts hidden.
            ShowSubTxtPanel(Application.isMobilePlatform);
        }

        public void UpdateToggleGroup(ToggleGroup group)
        {
            // A null group leaves the toggle's existing group in place.
            if (group != null) toggle.group = group;
            toggle.SetIsOnWithoutNotify(false);
        }

        public void UpdateItem(MentorSet mentorSet)
        {
            this.mentorSet = mentorSet;

            UpdateMentorImage(mentorSet.fullSprite);
            UpdateSubTxt(localization.Txt(mentorSet.descriptionLocaleKey));
        }

        public void UpdateMentorImage(Sprite sprite)
        {
            Template.Helpers.Tools.UpdateSprite(mentorImage, sprite);
        }

        public void UpdateSubTxt(string txt)
        {
            subTxt.text = txt;
        }

        public void ShowSubTxtPanel(bool enable)
        {
            if (subTxtPanel != null) subTxtPanel.SetActive(enable);
        }

        public void OnValueChanged()
        {
            // This compares the set name with the current item's GameObject name, which
            // MentorSelectUI.CreateItem sets to the set name. If nothing is selected yet,
            // Equals(null) is false and the pick is forwarded. Clicking the mentor that is already
            // current turns this toggle back off without raising another change.
            if (!mentorSet.name.Equals(mentorSelectUI.currentMentorSelectItem?.name))
            {
                mentorSelectUI.ItemSelected(this);
            }
            else toggle.SetIsOnWithoutNotify(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!subTxtPanel.activeSelf) ShowSubTxtPanel(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (subTxtPanel.activeSelf) ShowSubTxtPanel(false);
        }

        /// <summary>
        /// Destroys the whole card GameObject, not only this component.
        /// </summary>
        public void Remove() => Destroy(gameObject);

        public class Factory : PlaceholderFactory<MentorSelectItem> { }
    }
}
