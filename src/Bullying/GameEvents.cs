/*
 * Forwards UI events, such as button clicks and input changes, to the scene state manager as
 * generic or player events, optionally with int or string values. It also plays UI click or effect
 * sounds through the audio manager. Every forwarding call uses a null-conditional, so it does
 * nothing if no state manager was injected; the sound calls have no such guard.
 */
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying {
    public class GameEvents : MonoBehaviour {
       
        //Injects
        SceneStateManager sceneStateManager;
        AudioManager audioManager;
        //End of iInjects


        [Inject]
        public void Construct(SceneStateManager sceneStateManager, AudioManager audioManager) {
             this.sceneStateManager = sceneStateManager; 
             this.audioManager = audioManager; 
        }

        public void GenericEvent(string description){
            sceneStateManager?.GenericEvent(description);
        }

        public void PlayerEvent(string description) {           
            sceneStateManager?.PlayerEvent(description);
        }

        public void PlayerEventInt(string description, int value) {           
            sceneStateManager?.PlayerEvent(description, value);
        }

         public void PlayerEventString(string description, string value) {           
            sceneStateManager?.PlayerEvent(description, value);
        }
        public void PlayerEventStringInt(string description, string stringValue, int intValue) {           
            sceneStateManager?.PlayerEvent(description,  stringValue, intValue);
        }
        /// <summary>
        /// The click sound plays before the event is forwarded, and it plays even when no state
        /// manager is present.
        /// </summary>
        public void ButtonClicked(string description) {
            PlayDefaulClickSfx();
            sceneStateManager?.PlayerEvent(description);
        }

        public void ButtonClickedInt(string description, int parameter) {
            PlayDefaulClickSfx();
            sceneStateManager?.PlayerEvent(description, parameter);
        }

        /// <summary>
        /// Only the description is forwarded; the field's text is not passed on.
        /// </summary>
        public void InputFieldValueChanged(string description){
           sceneStateManager?.GenericEvent(description);          
        }

        /// <summary>
        /// Sends the condition along with the description as a generic event.
        /// </summary>
        public void CompleteConditionEvent(string description, CompleteCondition completeCondition){
           sceneStateManager?.GenericEvent(description, completeCondition);          
        }

        public void PlayDefaulClickSfx() {
           audioManager.PlayDefaultUIClick();
        }

        public void PlaySfxClip(AudioClip audioClip) {
            audioManager.PlayEffectImmediately(audioClip);
        }

    }
}
