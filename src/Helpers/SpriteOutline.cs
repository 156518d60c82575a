/*
 * Drives an outline shader on a SpriteRenderer or UI Image by writing a color and thickness into a
 * material held by this component. CheckReferences finds or creates that material on first use,
 * and OnEnable then pushes the configured color and thickness into it. ActivateOutline and
 * FocusOutline change the outline's alpha or color afterwards. While isOn and blink are both set,
 * Update pulses the alpha each frame. Init swaps in settings produced by Tools.CloneJson from the
 * caller's object.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace Template.Helpers
{
    public class SpriteOutline : MonoBehaviour
    {
        [SerializeField] Settings settings;

        /// <summary>
        /// Only CheckReferences sets this, and only while it is null, so targetType and shader are
        /// read once. An Init after the first OnEnable or ActivateOutline keeps the earlier
        /// material.
        /// </summary>
        Material spriteMaterial;
        /// <summary>
        /// This is the fallback color for FocusOutline when no focus color is given. Only Init sets
        /// it.
        /// </summary>
        Color defaultColor;

        public bool isOn, blink;

        void OnEnable()
        {
            CheckReferences();

            // Both the material and the named color property must exist before any color is
            // written. Otherwise only an error is logged and nothing is set.
            if (spriteMaterial != null && spriteMaterial.HasProperty(settings.outlineColorProperty))
            {
                SetColor(settings.outlineColor);
                SetThickness(settings.outlineThickness);
            }
            else
                Debug.LogError("There is no outline material on game object " + gameObject.name);
        }
        void Update()
        {
            if (isOn)
                FadeOutline(Time.time);
        }
        public void ActivateOutline(bool isActive, bool isBlinking = false)
        {
            CheckReferences();

            // isOn decides whether Update runs the blink at all. ShowSpriteAlpha then sets the
            // alpha to maxOutlineAlpha or 0 before SetColor pushes the color to the material.
            isOn = isActive;
            blink = isBlinking;
            ShowSpriteAlpha(isOn);
            SetColor(settings.outlineColor);
        }

        /// <summary>
        /// A null settings argument keeps the current settings and defaultColor. outlineColor
        /// carries JsonIgnore, so Newtonsoft serialization skips it and it is copied apart.
        /// </summary>
        public void Init(Settings settings, Color defaultColor = default)
        {
            if (settings != null)
            {
                this.settings = Tools.CloneJson(settings);
                this.settings.outlineColor = settings.outlineColor;

                this.defaultColor = defaultColor;
            }
        }

        public void ShowSpriteAlpha(bool isActive)
        {
            settings.outlineColor.a = isActive ? settings.maxOutlineAlpha : 0;
        }
        public Color GetColor()
        {
            return settings.outlineColor;
        }
        public void SetColor(Color newColor)
        {
            settings.outlineColor = newColor;
            spriteMaterial.SetColor(settings.outlineColorProperty, settings.outlineColor);
        }
        public void SetThickness(float thickness)
        {
            settings.outlineThickness = thickness;
            spriteMaterial.SetFloat(settings.outlineThicknessProperty, settings.outlineThickness);
        }
        void FadeOutline(float time)
        {
            if (blink)
            {
                // The alpha runs from the clamped minimum up to that minimum plus maxOutlineAlpha.
                // With min 0.2, max 0.6 and fadeSpeed 1, at time 0.5 PingPong gives 0.5, so the
                // alpha is 0.7. The cycle repeats every 1.2 s.
                settings.outlineColor.a = Mathf.Clamp(settings.minOutlineAlpha, 0, 1) + Mathf.PingPong(time * settings.fadeSpeed, settings.maxOutlineAlpha);
                SetColor(settings.outlineColor);
            }
        }
        public void FocusOutline(bool onFocus, Color focusColor = default(Color))
        {
            // default(Color) is transparent black, so passing that exact color also falls back to
            // defaultColor.
            if (focusColor == default(Color))
                focusColor = defaultColor;

            // Only the alpha of the chosen color is replaced: the maximum when focused, the
            // minimum otherwise.
            if (onFocus)
                focusColor.a = settings.maxOutlineAlpha;
            else
                focusColor.a = settings.minOutlineAlpha;

            SetColor(focusColor);
        }

        void OnDestroy()
        {
            // The material is this object's own copy.
            Destroy(spriteMaterial);
        }

        void CheckReferences()
        {
            if (spriteMaterial == null)
            {
                switch (settings.targetType)
                {
                    case TargetType.Sprite:
                        // Renderer.material gives this renderer its own material instance, which
                        // OnDestroy later destroys.
                        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                            spriteMaterial = spriteRenderer.material;
                        break;
                    case TargetType.Image:
                        // Create a new material for the image component
                        spriteMaterial = new Material(Shader.Find(settings.shader));
                        Image img = GetComponent<Image>();
                        // The new material is attached only when an Image exists on this object,
                        // but OnDestroy destroys it either way.
                        if (img != null)
                            img.material = spriteMaterial;
                        break;
                    default:
                        break;
                }
            }
        }

        [System.Serializable]
        public class Settings
        {
            public TargetType targetType;
            [Header("Outline properties")]
            [JsonIgnore]
            public Color outlineColor;
            public float fadeSpeed, outlineThickness;
            [Range(0, 1)]
            public float minOutlineAlpha;
            [Range(0, 1)]
            public float maxOutlineAlpha;
            [Header("Shader properties")]
            [Tooltip("Shader of the rendering material")]
            public string shader;
            public string spriteTintProperty;
            public string outlineColorProperty;
            public string outlineThicknessProperty;
        }

        public enum TargetType
        {
            Sprite,
            Image
        }
    }
}
