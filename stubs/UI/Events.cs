// Stand-in for UnityEngine.Events (Unity engine) and the editor's UnityEventTools: UnityEvents with runtime listeners and inspector-style persistent calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// A call set up as in the inspector: a method by name on an object, so Instantiate points it at the clone.
    [Serializable]
    public class PersistentCall
    {
        internal enum Mode { Void, Bool, Int, String }

        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
        [SerializeField] internal Mode mode;
        [SerializeField] internal bool boolArgument;
        [SerializeField] internal int intArgument;
        [SerializeField] internal string stringArgument;

        internal void Invoke()
        {
            if (target == null) return;
            object[] args;
            Type[] types;
            switch (mode)
            {
                case Mode.Bool: types = new[] { typeof(bool) }; args = new object[] { boolArgument }; break;
                case Mode.Int: types = new[] { typeof(int) }; args = new object[] { intArgument }; break;
                case Mode.String: types = new[] { typeof(string) }; args = new object[] { stringArgument }; break;
                default: types = Type.EmptyTypes; args = new object[0]; break;
            }
            MethodInfo method = target.GetType().GetMethod(methodName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, types, null);
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokePersistent();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// arg0 is dropped and only persistent calls run, each with its stored argument, so nothing
        /// here gets the value Unity passes to dynamic listeners.
        /// </summary>
        public void Invoke(T0 arg0) => InvokePersistent();
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    /// What the inspector does when a method is picked for an event (the example builds scenes in its place).
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call, PersistentCall.Mode.Void);
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => Add(unityEvent, call, PersistentCall.Mode.Void);
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) =>
            Add(unityEvent, call, PersistentCall.Mode.Bool).boolArgument = argument;
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) =>
            Add(unityEvent, call, PersistentCall.Mode.Int).intArgument = argument;
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) =>
            Add(unityEvent, call, PersistentCall.Mode.String).stringArgument = argument;

        static PersistentCall Add(UnityEventBase unityEvent, Delegate call, PersistentCall.Mode mode)
        {
            var target = call.Target as Object;
            if (target == null || call.Method.IsStatic)
                throw new ArgumentException("A persistent listener must be an instance method of a UnityEngine.Object, not " + call.Method);
            var persistent = new PersistentCall { target = target, methodName = call.Method.Name, mode = mode };
            unityEvent.m_PersistentCalls.Add(persistent);
            return persistent;
        }
    }
}
