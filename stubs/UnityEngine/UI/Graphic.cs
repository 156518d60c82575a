// Stand-in for Unity UI's graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage, Shadow and Outline.
// State only, nothing is drawn; a cross-fade moves the CanvasRenderer's alpha over game time.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] protected Material m_Material;
        Coroutine m_ColorTween;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>Fades the CanvasRenderer's alpha (not color) to alpha over duration seconds, as Unity's tween runner.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color target = canvasRenderer.GetColor();
            target.a = alpha;
            CrossFadeColor(target, duration, ignoreTimeScale, true, false);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            CanvasRenderer renderer = canvasRenderer;
            Color start = renderer.GetColor();
            Color end = new Color(useRGB ? targetColor.r : start.r, useRGB ? targetColor.g : start.g, useRGB ? targetColor.b : start.b, useAlpha ? targetColor.a : start.a);
            if (m_ColorTween != null) StopCoroutine(m_ColorTween);
            m_ColorTween = null;
            if (start == end) return;
            if (!gameObject.activeInHierarchy)
            {
                renderer.SetColor(end);
                return;
            }
            m_ColorTween = StartCoroutine(ColorTween(renderer, start, end, duration, ignoreTimeScale));
        }

        static IEnumerator ColorTween(CanvasRenderer renderer, Color start, Color end, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetColor(Color.Lerp(start, end, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            renderer.SetColor(end);
        }
    }

    /// <summary>
    /// Empty here, whereas Unity's MaskableGraphic adds masking members such as maskable.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    /// <summary>
    /// Has no ModifyMesh to override, unlike Unity's abstract BaseMeshEffect.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour { }

    /// <summary>
    /// Holds only the color: Unity's Shadow also has effectDistance and useGraphicAlpha, and
    /// neither this class nor Outline changes any mesh here.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }

    public class Outline : Shadow { }
}
