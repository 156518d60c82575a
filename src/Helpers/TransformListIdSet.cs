using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// A point in the scene with the ids that are placed on it.
    /// </summary>
    [System.Serializable]
    public class TransformListIdSet
    {
        public List<int> ids = new List<int>();
        public Transform transform;
    }
}
