// Stand-in for the Unity engine's serialization: Instantiate's copy of serialized fields with references remapped to the clones, and never-null serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Ours = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            suspend++;
            try
            {
                var root = CloneTree(source, null, map, created);
                root.name = source.name + "(Clone)";
                foreach (var kv in map.ToList())
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
                foreach (var g in created)
                    foreach (var c in g.components) if (!(c is Transform)) FillSerializedFields(c);
                var t = root.transform;
                if (pose.HasValue || worldPositionStays)
                {
                    t.localPosition = pose?.pos ?? source.transform.position;
                    t.localRotation = pose?.rot ?? source.transform.rotation;
                    t.localScale = source.transform.lossyScale;
                    t.SetParent(parent, true);
                }
                else t.SetParent(parent, false);
            }
            finally { suspend--; }
            foreach (var g in created) RefreshObject(g);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            g.activeFlag = src.activeFlag;
            created.Add(g);
            map[src] = g;
            if (src.transform is RectTransform srt) ((RectTransform)g.AddComponent(srt.GetType())).CopyRect(srt);
            g.transform.CopyLocal(src.transform);
            map[src.transform] = g.transform;
            if (parent != null)
            {
                g.transform.parentT = parent.transform;
                parent.transform.children.Add(g.transform);
            }
            foreach (var sc in src.components)
            {
                if (sc is Transform || sc.destroyed) continue;
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.gameObject = g;
                if (c is Behaviour b) b.enabled = ((Behaviour)sc).enabled;
                g.components.Add(c);
                map[sc] = c;
            }
            foreach (var child in src.transform.children.ToArray())
                if (!child.gameObject.destroyed) CloneTree(child.gameObject, g, map, created);
            return g;
        }

        static bool IsCoreType(Type t) => t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);

        // What Unity serializes: public or [SerializeField] instance fields, not readonly, not [NonSerialized].
        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false);

        static bool IsFramework(Type t)
        {
            if (t.Assembly == Ours) return false;
            string n = t.Assembly.GetName().Name ?? "";
            return t.Assembly == typeof(object).Assembly || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib" || n.StartsWith("Newtonsoft");
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !IsFramework(t);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    // A field marked only with [SerializeReference] is not counted in this stub;
                    // Unity serializes such fields too, so Instantiate would copy their values.
                    if (!Serialized(f)) continue;
                    var v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        // Values are copied as Unity's serializer does: objects by reference (remapped into the clone), data deeply, the rest not at all.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            // Any struct is copied whole in this stub, with the Object references inside it still
            // pointing at the original; Unity copies only built-in or [Serializable] structs,
            // field by field, remapping those references into the clone.
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return Skip;
            if (t.IsArray || IsList(t))
            {
                var src = (IList)v;
                IList r = t.IsArray ? Array.CreateInstance(t.GetElementType(), src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    var e = CopyValue(src[i], map, depth + 1);
                    if (e == Skip) e = null;
                    if (t.IsArray) r[i] = e; else r.Add(e);
                }
                return r;
            }
            if (!IsSerializableClass(t)) return Skip;
            var copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // After Unity's deserialization no serialized string, array, List<> or [Serializable] class field is null.
        internal static void FillSerializedFields(object target, int depth = 0)
        {
            // Nested fields are filled only to depth 7 in this stub, while Unity's serializer goes
            // to a depth of 10.
            if (depth > 7) return;
            for (var t = target.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!Serialized(f)) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(target);
                    if (v == null)
                    {
                        if (ft == typeof(string)) v = "";
                        else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (IsList(ft)) v = Activator.CreateInstance(ft);
                        else if (IsSerializableClass(ft)) v = New(ft);
                        else continue;
                        f.SetValue(target, v);
                    }
                    if (IsSerializableClass(v.GetType())) FillSerializedFields(v, depth + 1);
                }
        }
    }
}
