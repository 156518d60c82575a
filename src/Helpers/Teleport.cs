/*
 * Moves a tagged 2D object that enters teleportCollider over to destination. OnTriggerEnter2D
 * turns off the trigger on teleportCollider and on the first collider under destination, and plays
 * the entry effects here and, if enabled, at the destination. It then starts TeleportSeq. After
 * teleportDelay, TeleportSeq stops the body's velocity, repositions the object along the
 * configured orientation and turns both triggers back on. The rigidBody field is shared between
 * TeleportSeq and TeleportTransform and is set just before each move.
 */
using System.Collections;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Teleport and Transform GameObject from one collider position to another anywhere on the scene
    /// </summary>
    public class Teleport : MonoBehaviour
    {
        [Tooltip("Enable debug messages")]
        public bool debugOn;

        [Tooltip("The Collider2D that Triggers the teleport")]
        public Collider2D teleportCollider;

        /// <summary>
        /// Checked with CompareTag on entry and again before moving, on the parent when
        /// detectAndTeleportParent is set.
        /// </summary>
        [Tooltip("Teleport only GameObjects with this Tag")]
        public string detectionTag;

        /// <summary>
        /// When set, the entering collider's parent is moved instead; that parent must also carry
        /// detectionTag, and a collider without a parent is not moved.
        /// </summary>
        [Tooltip("If true will teleport the Parent GameObject")]
        public bool detectAndTeleportParent;

        /// <summary>
        /// The first Collider2D found under destination in Awake; its trigger is toggled together
        /// with teleportCollider's.
        /// </summary>
        Collider2D destinationCollider;
        Rigidbody2D rigidBody;

        [Tooltip("Destination trasform to teleport to")]
        public Transform destination;

        /// <summary>
        /// Added to the destination coordinate, and only on the axes that orientation moves.
        /// </summary>
        [Tooltip("Apply offset on teleportation")]
        public Vector2 teleportOffset;

        [Tooltip("Delay before teleporting")]
        public float teleportDelay;

        [Range(0.1f, 0.9f)]
        public float brakeMultiplier;
        /// <summary>
        /// Picks which axes change on arrival, and is also passed to Tools.RelativeDirection for
        /// the effect direction.
        /// </summary>
        public Orientation orientation;

        [Tooltip("Enable Activation Particle effect")]
        public bool playActivationEffect;

        [Tooltip("Enable Activation Particle effect to destination")]
        public bool playActivationEffectOnDestination;

        public float destinationEffectDelay;

        [Tooltip("Activation effects parent")]
        public Transform activationEffectParent;

        [Tooltip("Activation Particle prefab to be instantiated when the Teleport is activated")]
        public GameObject activationParticlePrefab;

        [Tooltip("AudioClip to be played from AudioManagar upon Teleport activation")]
        public AudioClip sfxActivation;

        /// <summary>
        /// Set by Construct; it stays null without injection, and then no sound plays.
        /// </summary>
        AudioManager audioManager;


        [Inject]
        public void Construct(AudioManager audioManager)
        {
            this.audioManager = audioManager;
        }

        void Awake()
        {
            CheckReferences();
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (!collision.gameObject.CompareTag(detectionTag))
                return;

            // With isTrigger off on both ends, no trigger events arrive until TeleportSeq turns it
            // back on, so one entry gives one teleport.
            SetTriggers(false);

            PlayActivationEffects(collision);

            //start teleport after delay
            StartCoroutine(TeleportSeq(teleportDelay, collision));
        }


        public void PlayActivationEffects(Collider2D collision)
        {
            // The destination effect gets the inverse of this direction.
            Direction enterDirection = Tools.RelativeDirection(transform, collision.transform, orientation);

            if (playActivationEffect)
                ShowActivationParticle(enterDirection);

            if (playActivationEffectOnDestination)
            {
                //get activation teleport on destination and call it
                Teleport destinationTeleport = destination.GetComponentInChildren<Teleport>();
                // GetComponentInChildren also checks destination itself; without a Teleport there,
                // only the local effect plays.
                if (destinationTeleport != null)
                    destinationTeleport.ShowActivationParticle(enterDirection.Invert());
            }
        }

        public void ShowActivationParticle(Direction direction)
        {
            // The sound is inside this method too, so it plays only when both the prefab and the
            // parent are set.
            if (activationParticlePrefab == null || activationEffectParent == null)
                return;

            // Spawned as a child of activationEffectParent, which CheckReferences defaults to this
            // object.
            Tools.RotateByDirection(Instantiate(activationParticlePrefab, activationEffectParent).transform, direction);

            //play activation sound
            if (audioManager != null && sfxActivation != null)
                audioManager.PlayEffectImmediately(sfxActivation, false);
        }


        IEnumerator TeleportSeq(float startDelay, Collider2D collision)
        {
            yield return new WaitForSeconds(startDelay);

            // Unity's null check is true if the collider was destroyed during the delay; the
            // triggers are restored so the teleport works again.
            if (collision == null)
            {
                SetTriggers(true);
                yield break;
            }

            //teleport parent or this GO
            if (detectAndTeleportParent)
            {
                Transform parent = collision.transform.parent;

                if (parent == null)
                {
                    SetTriggers(true);
                    yield break;
                }

                // Stored in the shared field for TeleportTransform; it may be null, in which case
                // TeleportTransform only logs it.
                rigidBody = parent.GetComponent<Rigidbody2D>();

                // A parent without detectionTag is not moved, but the triggers are still restored
                // below.
                if (parent.CompareTag(detectionTag))
                    TeleportTransform(parent);
            }
            else
            {
                rigidBody = collision.GetComponent<Rigidbody2D>();

                if (collision.CompareTag(detectionTag))
                    TeleportTransform(collision.transform);
            }

            SetTriggers(true);
        }

        void OnTriggerExit2D(Collider2D collision)
        {

        }

        /// <summary>
        /// Setting isTrigger back to true restores teleport detection; false turns both colliders
        /// into non-trigger colliders in the meantime.
        /// </summary>
        void SetTriggers(bool enable)
        {
            if (teleportCollider != null)
                teleportCollider.isTrigger = enable;

            if (destinationCollider != null)
                destinationCollider.isTrigger = enable;
        }

        /// <summary>
        /// Example: with destination (10, 3), offset (1, 0) and the object at (-5, 2), horizontal
        /// gives (11, 2), vertical gives (-5, 3) and both gives (11, 3); any other orientation
        /// sends it to the origin.
        /// </summary>
        void TeleportTransform(Transform detectedTransform)
        {
            // Clearing velocity keeps the body from carrying its entry speed past the jump.
            if (rigidBody != null)
                rigidBody.velocity = Vector2.zero;
            else
                Debug.Log(detectedTransform.name + " RigidBody is null");

            //update position
            detectedTransform.position = orientation == Orientation.horizontal ? new Vector2(destination.position.x + teleportOffset.x, detectedTransform.position.y)
                : orientation == Orientation.vertical ? new Vector2(detectedTransform.position.x, destination.position.y + teleportOffset.y)
                : orientation == Orientation.both ? new Vector2(destination.position.x + teleportOffset.x, destination.position.y + teleportOffset.y)
                : Vector2.zero;

            if (debugOn)
                Debug.Log("Teleport position: " + detectedTransform.position);
        }


        private void CheckReferences()
        {
            if (teleportCollider == null)
                teleportCollider = GetComponentInChildren<Collider2D>();

            // Dereferences destination, so destination must be assigned before Awake.
            destinationCollider = destination.GetComponentInChildren<Collider2D>();

            if (activationEffectParent == null)
                activationEffectParent = transform;
        }
    }
}
