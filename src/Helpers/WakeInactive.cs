/*
 * Deactivates its GameObject during Zenject injection when wakeInactive is set.
 */
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Wake inactive game objects
    /// </summary>
    public class WakeInactive : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Off by default, so the object keeps its active state unless this is set.
        /// </summary>
        public bool wakeInactive;

        [Inject]
        public void Initialize()
        {
            if (wakeInactive)
                gameObject.SetActive(false);
        }
    }
}
