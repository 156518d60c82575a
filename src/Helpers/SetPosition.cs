/*
 * Snaps this GameObject's world position to targetTransform's at each lifecycle point listed in
 * flowSteps, including the Zenject injection call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Set GameObject position once on:
    /// Construct->Awake->Start->OnEnable->OnDisable->OnDestroy
    /// </summary>
    public class SetPosition : MonoBehaviour
    {
        public Transform targetTransform;
        /// <summary>
        /// Matched with Contains, so order and duplicates don't matter; OnEnable and OnDisable can
        /// fire many times, and each firing moves the object again.
        /// </summary>
        public List<FlowStep> flowSteps = new List<FlowStep>();

        [Inject]
        private void Construct()
        {
            if (flowSteps.Contains(FlowStep.Construct))
                SetPoint();
        }

        void Awake()
        {
            if (flowSteps.Contains(FlowStep.Awake))
                SetPoint();
        }


        void Start()
        {
            if (flowSteps.Contains(FlowStep.Start))
                SetPoint();
        }


        void OnEnable()
        {
            if (flowSteps.Contains(FlowStep.OnEnable))
                SetPoint();
        }


        void OnDisable()
        {
            if (flowSteps.Contains(FlowStep.OnDisable))
                SetPoint();
        }


        void OnDestroy()
        {
            if (flowSteps.Contains(FlowStep.OnDestroy))
                SetPoint();
        }


        /// <summary>
        /// Copies world position only; rotation and scale are untouched, and nothing happens while
        /// targetTransform is null.
        /// </summary>
        public void SetPoint()
        {
            if (targetTransform != null)
                transform.position = targetTransform.position;
        }
    }
}
