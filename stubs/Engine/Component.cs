// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): lookups through the GameObject, enabled state, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb) Engine.Refresh(mb);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && !destroyed && go.IsLive && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by the engine.
        internal bool awoken, onEnableSent, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy || !gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartRoutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopRoutine(routine); }
        public void StopAllCoroutines() => Engine.StopRoutines(this, null);
    }
}
