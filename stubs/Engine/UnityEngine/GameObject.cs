// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour (UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true, m_Prefab;
        internal string m_Tag = "Untagged";

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool active)
        {
            m_Name = name; m_Active = active;
            // Every object here gets a RectTransform as its first component, and the transform
            // property depends on that. Unity gives a new GameObject a plain Transform.
            m_Components.Add(new RectTransform { m_GameObject = this });
            Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// In this stub, a tag that is not defined just gives false. Unity reports an error that
        /// the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { for (var t = transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_Active) return false; return true; }
        }
        // In the scene: not part of a prefab asset and not destroyed.
        internal bool InScene
        {
            get { var t = transform; while (t.m_Parent != null) t = t.m_Parent; return !t.m_GameObject.m_Prefab && !m_Destroyed; }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Host.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // This stub adds only the first type named by each RequireComponent. Unity's attribute
            // can name up to three types and adds each of them.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = AddRaw(type);
            if (c is Behaviour b) Host.Refresh(b);
            return c;
        }

        // Adds without life-cycle calls (Instantiate copies fields first).
        internal Component AddRaw(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b) Host.behaviours.Add(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Gather(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Gather(this, includeInactive, list, false);
            return list.ToArray();
        }
        static void Gather<T>(GameObject go, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
                if (c is T t) { into.Add(t); if (firstOnly) return; }
            foreach (var child in go.transform.m_Children)
            {
                Gather(child.m_GameObject, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        // Active scene objects only. A path "a/b" starts at any object named a ("/a/b": a root) and walks active children.
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            string first = rooted ? parts[1] : parts[0];
            foreach (var go in Host.objects)
            {
                if (go.m_Name != first || !go.InScene || !go.activeInHierarchy || (rooted && go.transform.m_Parent != null)) continue;
                Transform t = go.transform;
                for (int i = rooted ? 2 : 1; i < parts.Length && t != null; i++)
                    t = t.m_Children.Find(c => c.m_GameObject.m_Name == parts[i] && c.m_GameObject.m_Active);
                if (t != null) return t.m_GameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // In this stub, a tag that is not defined gives an empty array. Unity throws for a tag
            // that is not defined.
            return Host.objects.FindAll(go => go.m_Tag == tag && go.InScene && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool m_Awoken, m_Live, m_Started, m_Gone; // life-cycle state, never copied

        // Disabling calls OnDisable, enabling OnEnable (when the object is active in the scene).
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Host.Refresh(this); }
        }
        public bool isActiveAndEnabled { get { return m_Live; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // The first part runs at once; the rest on later frames (see Host.Frame).
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_GameObject == null || !m_GameObject.InScene || !m_GameObject.activeInHierarchy || m_Gone)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = this };
            c.stack.Push(routine);
            Host.coroutines.Add(c);
            Host.Step(c);
            return c;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in Host.coroutines) if (c.m_Owner == (object)this) c.done = true;
        }
        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
        public static void print(object message) { Debug.Log(message); }
    }
}
