using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Destroys the children of a parent, by default this object's transform, e.g. the items of a
    /// list before it is rebuilt.
    /// </summary>
    public class ClearChildren : MonoBehaviour
    {
        public Transform parent;

        public void Clear()
        {
            if (parent == null)
                parent = transform;

            // Destroy waits for the end of the frame, so the children are detached first: items
            // created in the same frame then stand alone under the parent.
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Transform child = parent.GetChild(i);
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }
    }
}
