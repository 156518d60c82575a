// Stand-in for the Unity engine components and helpers around the UI and 2D that the project uses: Canvas,
// CanvasGroup, CanvasRenderer, Renderer, SpriteRenderer, Camera, Collider2D, Rigidbody2D, RenderTexture, GL and
// RectTransformUtility. State only: nothing is rendered and no physics runs. Screen and world coordinates are the
// same here (the text screen's pointer is at the objects' positions).
using System.Linq;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>The stand-in has no layout: nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    /// <summary>Holds the colour a Graphic's cross-fade moves.</summary>
    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public Color GetColor() => m_Color;
        public void SetColor(Color color) { m_Color = color; }
        public float GetAlpha() => m_Color.a;
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;

        Material m_Instance;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        /// <summary>This renderer's own copy of its shared material, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (m_SharedMaterial != null && m_SharedMaterial != m_Instance) m_SharedMaterial = m_Instance = new Material(m_SharedMaterial);
                return m_SharedMaterial;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera", as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>Screen x, y are world x, y; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(position.x, position.y, transform.position.z + position.z);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class RenderTexture : Texture
    {
        public void DiscardContents() { }
        public void Release() { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class RectTransformUtility
    {
        /// <summary>The point in the rect's local space (screen and world coordinates are the same here).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
