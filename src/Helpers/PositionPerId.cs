/*
 * Moves a chosen object to the point whose id list holds a given id, and when isOn is set it
 * reapplies selectedId each time the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Template.Helpers
{
    public class PositionPerId : MonoBehaviour
    {
        // id's to position the character
        public List<TransformListIdSet> points = new List<TransformListIdSet>();

        public GameObject gameObjectToPosition;

        public bool isOn;

        public int selectedId;

        private void OnEnable()
        {
            if (isOn)
            {
                UpdatePosition(selectedId);
            }
        }

        // update the position this object based on the selected id
        public void UpdatePosition(int id)
        {
            // The first point listing the id wins if ids repeat; with no match or no target
            // object, the position is left as it is.
            var point = points.FirstOrDefault(item => item.ids.Contains(id));

            if (point != null && gameObjectToPosition != null)
            {
                Tools.PositionToParent(gameObjectToPosition.transform, point.transform);
            }
        }
    }
}
