using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Template.Helpers
{
    /// <summary>
    /// Tweens this object to a point, runs a callback after a delay, then destroys it.
    /// </summary>
    public class MoveAndDestroySelf : MonoBehaviour
    {
        private float callActionDelay;
        private Action actionCallBeforDestroy;

        /// <summary>
        /// Move transform to position than call onComplete and destroy ++ callback action
        /// </summary>
        /// <param name="targetPosition">transform to this position</param>
        /// <param name="moveEase">easing curve</param>
        /// <param name="duration">move duration</param>
        /// <param name="actionBeforeDestroy">callback action before destroy</param>
        /// <param name="callActionDelay">callback action delay</param>
        public void MoveTo(Vector3 targetPosition, Ease moveEase, float duration, Action actionBeforeDestroy, float callActionDelay)
        {
            //set callback event
            actionCallBeforDestroy += actionBeforeDestroy;
            // Only the last delay is kept when MoveTo is called more than once.
            this.callActionDelay = callActionDelay;

            transform.DOMove(targetPosition, duration)
                .SetEase(moveEase)
                .OnComplete(FinishedMoving);
        }


        /// <summary>
        /// finished movement, finishing and destroy with sequence
        /// </summary>
        private void FinishedMoving()
        {
            // The tween completion needs the object to be active, because StartCoroutine on an
            // inactive object fails.
            StartCoroutine(FinishedMovingSeq());
        }


        /// <summary>
        /// finishing and destroy sequence
        /// </summary>
        private IEnumerator FinishedMovingSeq()
        {
            //delay before callback action
            yield return new WaitForSeconds(callActionDelay);

            //callback action
            if (actionCallBeforDestroy != null)
                actionCallBeforDestroy();

            //destroy this GameObject
            Destroy(gameObject);
        }
    }
}
