/*
 * Holds a reference to one child GameObject and destroys itself on Remove; the nested Factory lets
 * Zenject create instances.
 */
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class DragPoint : MonoBehaviour
    {
        [Header("Runtime")]
        public GameObject child;

        public void SetChild(GameObject child)
        {
            this.child = child;
        }

        public void Remove()
        {
            Destroy(gameObject);
        }

        public class Factory : PlaceholderFactory<DragPoint> { }
    }
}
