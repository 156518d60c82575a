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
    /// IAction here is a generic type parameter that hides the IAction interface above. Type
    /// arguments need not implement that interface.
    /// </summary>
    public interface IModular<IAction>
    {
        void TakeAction(Action<IAction> action);
    }

    public interface IReturnCommunication
    {
        void StringJsonResult(string stringJson);
        void WebCallResult(WebCallResult webCallResult);
        void PingResult(PingResult pingResult);
    }

    public interface ISceneManager
    {
        void GenericEvent(string eventDescription, params object[] values);
        void PlayerEvent(string eventDescription, params object[] values);
    }
}
