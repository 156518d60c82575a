using System;
using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    // updates a list of transform to parallax an origin
    public class ParallaxController : MonoBehaviour
    {
        /// <summary>
        /// The field name transfrom is spelled this way in the serialized data, so renaming it
        /// drops inspector references.
        /// </summary>
        [Serializable]
        public class ParallaxLayer
        {
            // reference to the layer transform
            public Transform transfrom;

            // the multiplier of the speed in parallax
            public Vector3 offset;
        }

        [Serializable]
        public class Settings
        {
            // debug stuff
            public bool debugOn;

            // step to trigger the parallax movement
            public float minStep;

            // step between parallax layer
            public bool useStandardOffsetStep;

            // standard offset step from Vector3.one
            public Vector3 standardOffsetStep;
        }

        // reference to the origin, in this case the camera
        public Transform origin;

        // list of parallax layers, with offsets for illusion and transform references to move
        public List<ParallaxLayer> layers;

        // script settings and debug
        public Settings settings;

        // last origin to catch the delta value vs the origin
        private Vector3 lastOriginPosition;

        /// <summary>
        /// Throws if origin is unassigned at start, even though OriginMoved guards against null
        /// later.
        /// </summary>
        private void Start()
        {
            lastOriginPosition = origin.position;
        }

        // update the parallax position for the layers
        public void OriginMoved()
        {
            // Must be called by whatever moves the origin; there is no per-frame update here.
            if (origin == null)
            {
                Debug.LogWarning("Missing Parallax Origin");
                return;
            }

            // Only the x movement is checked against minStep, but all three axes are applied to
            // the layers.
            var delta = origin.position - lastOriginPosition;

            // prevents position to update in the parallax
            if (Mathf.Abs(delta.x) < settings.minStep)
            {
                return;
            }

            if (settings.debugOn)
            {
                Debug.Log("Parallax moved: " + delta.x);
            }

            foreach (var layer in layers)
            {
                if (layer != null)
                {
                    ParallaxEffect(layer, delta);
                }
            }

            // The last position is updated only after a move past minStep, so small moves add up
            // until they cross the threshold.
            lastOriginPosition = origin.position;
        }

        // move the layer by the delta
        private void ParallaxEffect(ParallaxLayer layer, Vector3 deltaMovement)
        {
            var layerOffset = ReturnLayerOffset(layer);

            if (settings.debugOn)
            {
                Debug.Log($"Layer {layers.IndexOf(layer)} offset: " + layerOffset);
            }

            // Each axis is scaled separately; an offset of 1 makes the layer follow the origin
            // exactly, and 0 keeps it still.
            layer.transfrom.position += new Vector3(deltaMovement.x * layerOffset.x, deltaMovement.y * layerOffset.y, deltaMovement.z * layerOffset.z);
        }

        // retern layer offset
        private Vector3 ReturnLayerOffset(ParallaxLayer layer)
        {
            if (!settings.useStandardOffsetStep)
            {
                return layer.offset;
            }
            else
            {
                // Layer i gets one minus i steps; e.g. a step of 0.2 gives 1, 0.8, 0.6. IndexOf
                // finds the first match, so a layer listed twice gets the first index.
                return (Vector3.one - layers.IndexOf(layer) * settings.standardOffsetStep);
            }
        }
    }
}
