using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Bubble with a short text that floats over a scene element.
    /// </summary>
    public class HoverBubble : MonoBehaviour
    {
    }
}
