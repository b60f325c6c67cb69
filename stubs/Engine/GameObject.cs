// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, component lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool assetRoot;
        internal bool dontDestroyOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        // Live: in the running world (not destroyed, not part of a prefab asset).
        internal bool IsLive => !destroyed && !transform.root.gameObject.assetRoot;

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.RefreshHierarchy(this);
        }

        /// <summary>
        /// Only the object's own name is matched here, so a path with slashes finds nothing,
        /// whereas Unity's Find treats slashes as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (transform is RectTransform rt) return rt;
                return transform.ReplaceWith((RectTransform)Activator.CreateInstance(type, true));
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent asking for invalid type " + type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.FillSerializedFields(c);
            if (c is MonoBehaviour mb) Engine.Refresh(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Hierarchy(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        // Depth-first, this object first; inactive branches skipped unless asked for.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (destroyed || (!includeInactive && !activeInHierarchy)) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.gameObject.Hierarchy(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        /// <summary>
        /// The options argument is ignored in this stub, so a missing receiver passes silently,
        /// while in Unity RequireReceiver makes it log an error.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Engine.SendMessageTo(mb, methodName, value);
        }
    }
}
