/*
 * Wraps a deferred callback, either parameterless or taking a bool that is stored with it, so it
 * can be run later through InvokeAction.
 */
using Template.Helpers;
using Zenject;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Video;
using Template.Bullying;

namespace Template.Bullying
{
    public class NextAction
    {
        public Action action;
        public Action<bool> actionBool;
        public bool boolValue;

        public NextAction()
        {
            //default constructor
        }

        public NextAction(Action action)
        {
            ClearActions();
            this.action = action;
        }

        public NextAction(Action<bool> action, bool value)
        {
            ClearActions();
            // The bool action is combined with +=, but ClearActions just ran, so it holds only
            // this delegate.
            this.actionBool += action;
            this.boolValue = value;
        }

        public void ClearActions()
        {
            action = null;
            actionBool = null;
        }

        public void InvokeAction()
        {
            // Both delegates are null-checked, so an instance from the default constructor does
            // nothing.
            action?.Invoke();
            actionBool?.Invoke(boolValue);
        }
    }
}
