/*
 * Small contracts for helpers: reporting, item descriptions, modular actions, replies from web
 * calls, and a scene manager's event hooks.
 */
using System;

namespace Template.Helpers
{
    public interface IAction
    {
        void Report();
    }

    public interface IItem
    {
        string ReturnDescription();
    }

    /// <summary>
    /// Implementers take a delegate that acts on a T; what T is depends on each implementer.
    /// </summary>
    public interface IModular<T>
    {
        void TakeAction(Action<T> action);
    }

    public interface IReturnCommunication
    {
        void StringJsonResult(string stringJson);
        void WebCallResult(WebCallResult webCallResult);
        void PingResult(PingResult pingResult);
    }

    /// <summary>
    /// These two signatures match the event methods of ISceneState, so events can be passed through
    /// unchanged.
    /// </summary>
    public interface ISceneManager
    {
        void GenericEvent(string eventDescription, params object[] values);
        void PlayerEvent(string eventDescription, params object[] values);
    }
}
