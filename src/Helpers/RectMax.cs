using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Limit rect size to the max width and height
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectMax : MonoBehaviour
    {
        [Header("Setup")]
        public RectTransform rect;

        [Header("Runtime")]
        public bool active;
        public Settings settings;

        [System.Serializable]
        public class Settings : BaseSettings
        {
            [Tooltip("Max Width in pixels, 0 for static size")]
            public float maxWidth;

            [Tooltip("Max Height in pixels, 0 for static size")]
            public float maxHeight;

            [Tooltip("Safe check step in pixels")]
            public float safeStep;
        }


        void Awake()
        {
            CheckReferences();
        }


        void Update()
        {
            if (active)
                CheckSize();

            // Logs every frame while debug is on.
            if (settings.debugOn)
                DebugSize();
        }


        /// <summary>
        /// check size 
        /// </summary>
        public void CheckSize()
        {
            CheckWidth();
            CheckHeight();
        }

        /// <summary>
        /// check width vs max width
        /// </summary>
        public void CheckWidth()
        {
            // safeStep is a hysteresis band: with max 500 and step 10, sizes above 510 are clamped
            // to 505, and sizes from 500 to 510 are left unchanged.
            if (rect.rect.size.x > settings.maxWidth + settings.safeStep)
            {
                if (settings.debugOn)
                    Debug.Log("max Width");

                // Clamping to half the step above max keeps the result inside the band, so it is
                // not clamped again next frame.
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, settings.maxWidth + settings.safeStep / 2);
                rect.ForceUpdateRectTransforms();
            }
            else if (rect.rect.size.x < settings.maxWidth)
            {
                if (settings.debugOn)
                    Debug.Log("normal Width");

                // Zero sizeDelta width lets stretched anchors size it to its parent again; the
                // height delta is kept.
                rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
            }
        }

        /// <summary>
        /// check height vs max height
        /// </summary>
        public void CheckHeight()
        {
            // Same band rule as width, applied to height.
            if (rect.rect.size.y > settings.maxHeight + settings.safeStep)
            {
                if (settings.debugOn)
                    Debug.Log("max Height");

                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, settings.maxHeight + settings.safeStep / 2);
                rect.ForceUpdateRectTransforms();
            }
            else if (rect.rect.size.y < settings.maxHeight)
            {
                if (settings.debugOn)
                    Debug.Log("normal Height");

                // Resets the height delta and keeps the width delta.
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, 0);
            }
        }


        /// <summary>
        /// debug current X and Y size
        /// </summary>
        public void DebugSize()
        {
            Debug.Log($"rect.width: {rect.rect.width}, rect.height: {rect.rect.height}");
        }


        /// <summary>
        /// check all references
        /// </summary>
        private void CheckReferences()
        {
            if (rect == null)
                rect = GetComponent<RectTransform>();
        }
    }
}
