using Zenject;
using UnityEngine;

// update the size of the rect transform on the start of the app
namespace Template.Helpers
{
    public class RectTransformSize : MonoBehaviour, IInitializable
    {
        // rect size to update
        public float x;
        public float y;

        // when it should fire
        public ExecuteOrder executeOrder;

        private RectTransform rect;

        /// <summary>
        /// Caches the RectTransform at injection; UpdateSize needs this to have run first, or it
        /// fails on null.
        /// </summary>
        [Inject]
        public void Construct() {
            CheckReferences();

            if(executeOrder == ExecuteOrder.construct) {
                UpdateSize();
            }
        }

        /// <summary>
        /// Also marked Inject, so in that mode it runs during injection as well as when Zenject
        /// initializes it.
        /// </summary>
        [Inject]
        public void Initialize() {
            if(executeOrder == ExecuteOrder.initialization) {
                UpdateSize();
            }
        }

        /// <summary>
        /// Awake can come before injection, when the cached rect is still null.
        /// </summary>
        void Awake() {
            if(executeOrder == ExecuteOrder.awake) {
                UpdateSize();
            }
        }

        void OnEnable() {
            if(executeOrder == ExecuteOrder.enable) {
                UpdateSize();
            }
        }

        void Start() {
            if(executeOrder == ExecuteOrder.start) {
                UpdateSize();
            }
        }

        // update the size of the rect
        private void UpdateSize()
        {
            rect.sizeDelta = new Vector2(x, y);
        }

        private void CheckReferences() {
            rect = GetComponent<RectTransform>();
        }
    }
}
