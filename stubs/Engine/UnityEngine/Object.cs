// Stand-in for Unity's Object (UnityEngine): names, Unity-style null for destroyed objects, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics UnityEngine.Object: a null or destroyed reference equals null and tests false, and
    /// Destroy hands objects to Host.Doom. FindObjectOfType searches the active scene objects in
    /// Host.objects. Instantiating a GameObject or component copies its whole tree, then copies the
    /// components' public and [SerializeField] fields, pointing references inside the tree at their
    /// clones.
    /// </summary>
    public class Object
    {
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { var go = (this as Component)?.m_GameObject; return go != null ? go.m_Name : m_Name; }
            set { var go = (this as Component)?.m_GameObject; if (go != null) go.m_Name = value; else m_Name = value; }
        }

        public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool x = Dead(a), y = Dead(b);
            return x || y ? x && y : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }

        // Done at the end of the frame (or of the frame where the delay has passed); usable until then.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!Dead(obj)) Host.Doom(obj, t); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Host.objects)
            {
                if (!go.InScene || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        // ---- Instantiate: copies the hierarchy and what Unity serializes (public and [SerializeField] fields) ----
        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null)
            {
                // Objects that are neither GameObjects nor components get a shallow copy, so their
                // arrays and lists stay shared with the original, unlike Unity, which copies
                // serialized data.
                var copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(GameObject src, GameObject dst)>();
            var root = CopyTree(src, map, pairs);
            foreach (var kv in map)
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.transform;
            t.m_LocalPosition = position ?? src.transform.position;
            t.m_LocalRotation = rotation ?? src.transform.rotation;
            foreach (var p in pairs) p.dst.m_Active = p.src.m_Active;
            Host.RefreshTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var go = new GameObject(src.m_Name, false) { m_Tag = src.m_Tag };
            pairs.Add((src, go));
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
                if (!(c is Transform)) map[c] = go.AddRaw(c.GetType());
            foreach (var child in src.transform.m_Children)
            {
                var copy = CopyTree(child.m_GameObject, map, pairs).transform;
                copy.m_Parent = go.transform;
                go.transform.m_Children.Add(copy);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Serialized(Type type)
        {
            if (serialized.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    var ft = f.FieldType;
                    bool list1 = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
                    // Fields of other class types, [Serializable] ones included, keep the clone's
                    // own values, unlike Unity, which copies them as well.
                    if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || (ft.IsArray && ft.GetArrayRank() == 1) || list1)
                        list.Add(f);
                }
            return serialized[type] = list.ToArray();
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialized(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (v is Array a)
            {
                var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                return arr;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var copyList = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) copyList.Add(Remap(e, map));
                return copyList;
            }
            return v;
        }

        static object Remap(object e, Dictionary<Object, Object> map)
        {
            return e is Object o && map.TryGetValue(o, out var copy) ? copy : e;
        }
    }
}
