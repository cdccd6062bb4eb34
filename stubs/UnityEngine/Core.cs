// Stand-in for Unity's object model: Object, Component, Behaviour, MonoBehaviour, GameObject.
// A GameObject keeps its components and registers itself in the scene list; Destroy takes it out.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 13,
    }

    public class Object
    {
        string objName = "";
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value ?? ""; } }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(other, null) || !ReferenceEquals(o, null)) return this == o;
            return false;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Acts at once (Unity waits for the end of the frame).
        public static void Destroy(Object o)
        {
            if (IsNull(o)) return;
            o.DestroyNow();
        }

        // Delayed by game time (Time.time); PlayerLoop.RunFrame carries it out once due.
        public static void Destroy(Object o, float t)
        {
            if (IsNull(o)) return;
            if (t <= 0f) o.DestroyNow();
            else PlayerLoop.ScheduleDestroy(o, Time.time + t);
        }

        internal virtual void DestroyNow() { destroyed = true; }

        internal Object CloneRaw() { return (Object)MemberwiseClone(); }

        // Instantiate copies memberwise; a type holding a collection copies it here.
        internal virtual void OnCloned() { }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            if (go != null) return (T)(Object)GameObject.Clone(go, null, true);
            Component c = original as Component;
            if (c != null)
            {
                GameObject clone = GameObject.Clone(c.gameObject, null, true);
                int index = c.gameObject.components.IndexOf(c);
                return (T)(Object)clone.components[index];
            }
            Object copy = original.CloneRaw();
            copy.OnCloned();
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set { if (go == null) base.name = value; else go.name = value; }
        }

        public T GetComponent<T>() { return go == null ? default(T) : go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
                return;
            }
            if (go != null) go.components.Remove(this);
            (this as MonoBehaviour)?.NotifyDestroy();
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Only these five messages are sent here; Unity also sends others, such as OnEnable,
        /// OnDisable and FixedUpdate, which no component gets in this stub.
        /// </summary>
        internal enum Msg { Awake, Start, Update, LateUpdate, OnDestroy }

        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();
        Action[] handlers;
        internal bool awoken, started;

        // Awake/Start/Update/LateUpdate/OnDestroy: parameterless void instance methods of any
        // visibility, looked up along the type hierarchy.
        static MethodInfo[] Messages(Type type)
        {
            lock (messageCache)
            {
                MethodInfo[] found;
                if (messageCache.TryGetValue(type, out found)) return found;
                string[] names = Enum.GetNames(typeof(Msg));
                found = new MethodInfo[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        MethodInfo m = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        // A message method that returns anything but void is not called here, and
                        // it hides any void one further up the hierarchy. An example is an
                        // IEnumerator Start, which Unity runs as a coroutine.
                        if (m != null) { if (m.ReturnType == typeof(void)) found[i] = m; break; }
                    }
                }
                messageCache[type] = found;
                return found;
            }
        }

        internal void Call(Msg msg)
        {
            if (handlers == null)
            {
                MethodInfo[] ms = Messages(GetType());
                handlers = new Action[ms.Length];
                for (int i = 0; i < ms.Length; i++)
                    if (ms[i] != null) handlers[i] = (Action)ms[i].CreateDelegate(typeof(Action), this);
            }
            Action h = handlers[(int)msg];
            if (h == null) return;
            try { h(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal override void OnCloned() { handlers = null; awoken = false; started = false; }

        // OnDestroy only reaches components that were awoken.
        internal void NotifyDestroy() { if (awoken && !destroyed) Call(Msg.OnDestroy); }

        internal void AwakeOnce()
        {
            if (awoken) return;
            awoken = true;
            Call(Msg.Awake);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        readonly Transform tr;
        bool selfActive = true;
        internal bool inScene;

        public GameObject(string name) : this(name, true) { }

        // Resources.Load makes prefab stand-ins outside the scene (not found, not updated).
        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (addToScene) { inScene = true; scene.Add(this); }
        }

        public Transform transform { get { return tr; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parent)
                    if (!t.go.selfActive) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            // Unity also sends OnEnable on activation and OnDisable on deactivation; this stub
            // only awakes components that were never awoken, and deactivating calls nothing.
            if (value && activeInHierarchy) AwakeTree(this);
        }

        static void AwakeTree(GameObject g)
        {
            if (!g.selfActive) return;
            foreach (Component c in g.components.ToArray())
                (c as MonoBehaviour)?.AwakeOnce();
            foreach (Transform child in g.tr.children.ToArray())
                AwakeTree(child.go);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            if (type == typeof(Transform))
                throw new ArgumentException("AddComponent: a GameObject already has its Transform");
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy) mb.AwakeOnce();
            return c;
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.components)
                if (c is T) list.Add((T)(object)c);
            foreach (Transform child in g.tr.children)
                Collect(child.go, list, includeInactive);
        }

        // Active objects only, by name; a path "a/b" is not supported.
        public static GameObject Find(string name)
        {
            foreach (GameObject g in scene)
                if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        internal override void DestroyNow()
        {
            foreach (Transform child in tr.children.ToArray())
                child.go.DestroyNow();
            foreach (Component c in components.ToArray())
            {
                (c as MonoBehaviour)?.NotifyDestroy();
                c.destroyed = true;
            }
            if (tr.parent != null) tr.parent.children.Remove(tr);
            scene.Remove(this);
            inScene = false;
            destroyed = true;
        }

        // Copy for Instantiate: same name (+ "(Clone)" at the top), tag, layer, active state and
        // local transform; components are memberwise copies; children are cloned too. The clone
        // is put at the root with the original's world position and rotation.
        internal static GameObject Clone(GameObject src, Transform parent, bool top)
        {
            GameObject copy = new GameObject(top ? src.name + "(Clone)" : src.name);
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.selfActive = src.selfActive;
            copy.hideFlags = src.hideFlags;
            if (top)
            {
                copy.tr.localPosition = src.tr.position;
                copy.tr.localRotation = src.tr.rotation;
                copy.tr.localScale = src.tr.localScale;
            }
            else
            {
                copy.tr.localPosition = src.tr.localPosition;
                copy.tr.localRotation = src.tr.localRotation;
                copy.tr.localScale = src.tr.localScale;
                copy.tr.SetParent(parent, false);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                // A memberwise copy keeps references into the original hierarchy and shares its
                // collections unless OnCloned copies them. Unity's Instantiate copies serialized
                // fields and points references within the cloned hierarchy at the clone.
                Component cc = (Component)c.CloneRaw();
                cc.OnCloned();
                copy.Attach(cc);
            }
            foreach (Transform child in src.tr.children)
                Clone(child.go, copy.tr, false);
            if (top && copy.activeInHierarchy) AwakeTree(copy);
            return copy;
        }
    }

}
