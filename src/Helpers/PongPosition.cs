/*
 * Moves a target transform back and forth along x, y or both, between its starting local position
 * and a fixed end coordinate. It only moves while the game is in one of the listed states. Awake
 * records the start and OnEnable snaps the target back to it. Each Update advances pongValue by a
 * fixed step and maps it through a ping-pong wave into a lerp.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
namespace Template.Helpers
{
    public class PongPosition : MonoBehaviour
    {
        private StateManager stateManager;
        [Zenject.Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }
        public Transform targetTransform;
        public Vector3 startPoint;
        private void Awake()
        {
            // Captured once, so every later OnEnable resets to this first position.
            startPoint = targetTransform.localPosition;
        }
        /// <summary>
        /// Value to linearly travel between start and end position. 
        /// </summary>
        private float pongValue;
        [Serializable]
        public class Settings
        {
            public bool enabled = true;

            public bool debugOn;

            /// <summary>
            /// Absolute end coordinate, not an offset from the start.
            /// </summary>
            public float range;

            /// <summary>
            /// Added once per Update call, so the speed depends on frame rate.
            /// </summary>
            public float incement;

            public Orientation orientation;

            public List<GameState> activeGameStates = new List<GameState>();
        }
        public PongPosition.Settings settings = new PongPosition.Settings();
        private void OnEnable()
        {
            // pongValue is not reset, so the next Update jumps to the point of the wave it last
            // reached.
            targetTransform.localPosition = startPoint;
            if (settings.debugOn)
            {
                Debug.Log(startPoint.ToString());
            }
        }
        private void Update()
        {
            if(settings.enabled && targetTransform.gameObject.activeInHierarchy && settings.activeGameStates.Contains(stateManager.gameState))
            {
                pongValue += settings.incement;
                targetTransform.localPosition = CalculateTargetPoint(CalcFinalValue());
            }
        }
        private Vector3 CalculateTargetPoint(float finalValue)
        {
            // Axes not being driven, z included, keep targetTransform's current value.
            return new Vector3((settings.orientation == Orientation.horizontal || settings.orientation == Orientation.both) ? finalValue : targetTransform.localPosition.x, (settings.orientation == Orientation.vertical || settings.orientation == Orientation.both) ? finalValue : targetTransform.localPosition.y, targetTransform.localPosition.z);
        }
        private float CalcFinalValue() {
            // PingPong folds pongValue into 0..1..0. With start x 2, range 5 and pongValue 1.5,
            // the wave gives 0.5 and the result is 3.5.
            return Mathf.Lerp(StartPointValue(), settings.range, Mathf.PingPong(pongValue, 1f));
        }
        private float StartPointValue()
        {
            if(settings.orientation == Orientation.horizontal || settings.orientation == Orientation.both)
            {
                return startPoint.x;
            }
            else if (settings.orientation == Orientation.vertical || settings.orientation == Orientation.both)
            {
                return startPoint.y;
            }
            return 0f;
        } //if orientation is both return startpoint.x
    }
}
