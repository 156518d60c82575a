/*
 * Makes one RectTransform's sizeDelta equal to another's. This runs once when Zenject injects the
 * component and again on every physics step while updateOn is set. sizeDelta is the size relative
 * to the anchors, so the two rects end up the same size only if their anchors match.
 */
using UnityEngine;
using Zenject;
using System;

namespace Template.Helpers
{
    public class FitToRectTransform : MonoBehaviour
    {
        #region Variables

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
        }

        public RectTransform rectTransform;
        public RectTransform otherRectTransform;
        public bool updateOn;

        #endregion
        #region Base

        [Inject]
        public void Construct()
        {
            // Runs at injection time, so both rect references must already be assigned in the
            // inspector.
            UpdateFit();
        }

        void FixedUpdate()
        {
            if (updateOn) UpdateFit();
        }

        public void UpdateFit()
        {
            rectTransform.sizeDelta = otherRectTransform.sizeDelta;
        }
        #endregion

        #region Default
        private void CheckReferences()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
        }

        #endregion
    }
}
