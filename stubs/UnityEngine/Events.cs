// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityEvent<T0,T1>, UnityAction) and for the editor's
// UnityEditor.Events.UnityEventTools, which the host's scene code uses to wire persistent listeners.
// Persistent listeners are kept as delegates in a [SerializeField] list, so Instantiate copies them and the core
// re-binds those whose target is an object of the copied hierarchy; runtime listeners are not copied.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Unity's PersistentListenerMode also has Int and Float, which this stub leaves out, so
    /// listeners with an int or float argument cannot be wired here. String and Bool also have
    /// different numeric values from Unity's.
    /// </summary>
    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        String,
        Bool
    }

    /// <summary>The argument a persistent listener was wired with in the Inspector (mode EventDefined: the event's own).</summary>
    [Serializable]
    public class ArgumentCache
    {
        public PersistentListenerMode mode;
        public Object objectArgument;
        public string stringArgument;
        public bool boolArgument;

        internal object Value
        {
            get
            {
                switch (mode)
                {
                    case PersistentListenerMode.Object: return objectArgument;
                    case PersistentListenerMode.String: return stringArgument;
                    case PersistentListenerMode.Bool: return boolArgument;
                    default: return null;
                }
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<Delegate> m_PersistentCalls = new List<Delegate>();
        [SerializeField] List<ArgumentCache> m_PersistentArguments = new List<ArgumentCache>();
        [NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

        List<Delegate> PersistentCalls => m_PersistentCalls ?? (m_PersistentCalls = new List<Delegate>());
        List<ArgumentCache> PersistentArguments => m_PersistentArguments ?? (m_PersistentArguments = new List<ArgumentCache>());
        List<Delegate> Calls => m_Calls ?? (m_Calls = new List<Delegate>());

        protected void AddCall(Delegate call)
        {
            if (call != null) Calls.Add(call);
        }

        internal void AddPersistentCall(Delegate call, ArgumentCache argument)
        {
            PersistentCalls.Add(call);
            PersistentArguments.Add(argument ?? new ArgumentCache());
        }

        /// <summary>Persistent calls first, then runtime ones; a call whose target object was destroyed is skipped (as Unity does).</summary>
        protected void InvokeAll(object[] args)
        {
            List<(Delegate, ArgumentCache)> executing = new List<(Delegate, ArgumentCache)>();
            for (int i = 0; i < PersistentCalls.Count; i++)
                executing.Add((PersistentCalls[i], i < PersistentArguments.Count ? PersistentArguments[i] : null));
            foreach (Delegate call in Calls) executing.Add((call, null));
            foreach ((Delegate call, ArgumentCache argument) in executing)
            {
                if (call == null) continue;
                if (call.Target is Object target && target == null) continue;
                int parameterCount = call.Method.GetParameters().Length;
                if (call.Target != null && call.Method.IsStatic) parameterCount--; // a static method bound to its first argument
                object[] callArgs;
                if (argument != null && argument.mode != PersistentListenerMode.EventDefined && argument.mode != PersistentListenerMode.Void)
                    callArgs = new[] { argument.Value };
                else if (parameterCount == 0)
                    callArgs = new object[0];
                else
                    callArgs = args;
                Call(call, callArgs);
            }
        }

        static void Call(Delegate call, object[] args)
        {
            switch (call)
            {
                case UnityAction action when args.Length == 0:
                    action();
                    return;
                case Action action when args.Length == 0:
                    action();
                    return;
            }
            try
            {
                call.DynamicInvoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() => InvokeAll(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>Wires persistent listeners as the Inspector does (the scene's saved wiring).</summary>
    public static class UnityEventTools
    {
        /// <summary>
        /// Any delegate is stored here, including lambdas and delegates whose target is not a
        /// UnityEngine.Object. Unity's UnityEventTools rejects such a callback with an
        /// ArgumentException.
        /// </summary>
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistentCall(call, null);

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.AddPersistentCall(call, null);

        public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> unityEvent, UnityAction<T0, T1> call) => unityEvent.AddPersistentCall(call, null);

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) =>
            unityEvent.AddPersistentCall(call, new ArgumentCache { mode = PersistentListenerMode.Void });

        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) =>
            unityEvent.AddPersistentCall(call, new ArgumentCache { mode = PersistentListenerMode.String, stringArgument = argument });

        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) =>
            unityEvent.AddPersistentCall(call, new ArgumentCache { mode = PersistentListenerMode.Bool, boolArgument = argument });

        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : Object =>
            unityEvent.AddPersistentCall(call, new ArgumentCache { mode = PersistentListenerMode.Object, objectArgument = argument });
    }
}
