// Stand-in for UnityEngine (Unity's engine runtime): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
// No rendering, no frame loop: objects live in memory, coroutines run to their end at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> AllGameObjects = new List<GameObject>();
        private string objectName;
        internal bool destroyed;
        internal bool keepOnLoad;

        public virtual string name { get { return this.objectName; } set { this.objectName = value; } }

        /// <summary>
        /// This comes from the runtime's identity hash, so two live objects can share a value;
        /// Unity's instance IDs differ for each object.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
            // Two distinct destroyed objects compare equal here, since both count as dead; Unity
            // compares their instance IDs, so it finds them unequal.
            if (!aliveA || !aliveB)
            {
                return aliveA == aliveB;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }

        public override int GetHashCode() { return this.GetInstanceID(); }

        public override string ToString() { return this.name + " (" + this.GetType().FullName + ")"; }

        /// <summary>Gone at once: the object and its children compare equal to null from now on.</summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    // Components are only flagged: no OnDisable or OnDestroy is called, whereas
                    // Unity sends both.
                    c.destroyed = true;
                }
                go.transform.SetParent(null);
                AllGameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    // A Transform is skipped silently here; Unity logs an error instead.
                    return;
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        /// <summary>Active objects only, as Unity does.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in AllGameObjects.ToList())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        /// <summary>A GameObject is copied with its components (field for field) and children, kept local to the new parent;
        /// a component is copied with its GameObject.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
            {
                Object plain = (Object)original.MemberwiseClone();
                plain.name = original.name + "(Clone)";
                return (T)plain;
            }
            GameObject copy = CloneTree(source);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (Component c in copy.GetComponentsInChildren<Component>(true))
            {
                // Awake goes to every copied component, inactive ones included; Unity holds Awake
                // back on inactive objects until they are first activated.
                c.SendAwake();
            }
            return (T)(object)(original is Component ? copy.components[source.components.IndexOf((Component)(object)original)] : copy);
        }

        private static GameObject CloneTree(GameObject source)
        {
            var copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
            {
                // This is a shallow field copy: collections stay shared with the source, and
                // references to its components or children keep pointing at the originals. Unity
                // copies serialized fields and redirects references inside the copied hierarchy to
                // the copies.
                Component cc = c.Clone();
                cc.gameObjectValue = copy;
                copy.components.Add(cc);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject).transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        public GameObject(string name)
        {
            this.name = name;
            this.components.Add(new Transform { gameObjectValue = this });
            AllGameObjects.Add(this);
        }

        public Transform transform { get { return (Transform)this.components[0]; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return this.activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return this.activeSelfValue && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Only the flag: OnEnable/OnDisable are not sent.</summary>
        public void SetActive(bool value) { this.activeSelfValue = value; }

        public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

        /// <summary>Makes the component and sends it Awake and (when active and enabled) OnEnable, as Unity does.</summary>
        public Component AddComponent(Type componentType)
        {
            // RequireComponent and DisallowMultipleComponent are not looked at here, whereas Unity
            // adds required components and refuses a second disallowed one.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectValue = this;
            this.components.Add(c);
            // Awake is sent even when the object is inactive; Unity waits until the object is
            // activated.
            c.SendAwake();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)this.GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return this.components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

        public T[] GetComponents<T>() { return this.components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return this.GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            this.Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !this.activeInHierarchy)
            {
                return;
            }
            found.AddRange(this.components.OfType<T>());
            foreach (Transform child in this.transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>Calls the method of that name on every component that has one; with RequireReceiver, no such method is an error.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // Components of inactive objects are called too; Unity sends no messages to inactive
            // objects.
            foreach (Component c in this.components.ToList())
            {
                received |= c.CallMessage(methodName, value, out _);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
            }
        }

        /// <summary>An active object by name, or by path ("a/b/c") from a root object.</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in AllGameObjects.ToList())
            {
                if (go.name == path[0] && (path.Length > 1 ? go.transform.parent == null : go.activeInHierarchy))
                {
                    Transform found = path.Length > 1 ? go.transform.Find(string.Join("/", path.Skip(1))) : go.transform;
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here; Unity throws for tags it does not know.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return AllGameObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return this.gameObjectValue; } }

        public Transform transform { get { return this.gameObjectValue.transform; } }

        public override string name { get { return this.gameObjectValue.name; } set { this.gameObjectValue.name = value; } }

        public T GetComponent<T>() { return this.gameObjectValue.GetComponent<T>(); }

        public T[] GetComponents<T>() { return this.gameObjectValue.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return this.gameObjectValue.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return this.gameObjectValue.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return this.gameObjectValue.GetComponentInParent<T>(); }

        internal virtual Component Clone() { return (Component)this.MemberwiseClone(); }

        internal void SendAwake()
        {
            // Start is never sent in this stub; Unity calls it before the component's first frame
            // update.
            this.CallMessage("Awake", null, out _);
            if (this.gameObjectValue.activeInHierarchy && (!(this is Behaviour b) || b.enabled))
            {
                this.CallMessage("OnEnable", null, out _);
            }
        }

        /// <summary>Calls a message method (any access, inherited too) taking no or one argument; false when there is none.
        /// What it throws is logged, as Unity does.</summary>
        internal bool CallMessage(string methodName, object value, out object result)
        {
            result = null;
            for (Type t = this.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1)
                    {
                        try
                        {
                            result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException, this);
                        }
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled { get { return this.enabled && this.gameObject.activeInHierarchy; } }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return this.parentValue; } set { this.SetParent(value); } }

        public Transform root { get { return this.parentValue == null ? this : this.parentValue.root; } }

        public int childCount { get { return this.children.Count; } }

        public Vector3 position
        {
            get { return this.parentValue == null ? this.localPosition : this.parentValue.TransformPoint(this.localPosition); }
            set { this.localPosition = this.parentValue == null ? value : this.parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return this.parentValue == null ? this.localRotation : this.parentValue.rotation * this.localRotation; }
            set { this.localRotation = this.parentValue == null ? value : Quaternion.Inverse(this.parentValue.rotation) * value; }
        }

        public Vector3 lossyScale { get { return this.parentValue == null ? this.localScale : Vector3.Scale(this.parentValue.lossyScale, this.localScale); } }

        public Vector3 TransformPoint(Vector3 p) { return this.position + this.rotation * Vector3.Scale(this.lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = this.lossyScale, local = Quaternion.Inverse(this.rotation) * (p - this.position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public void SetParent(Transform parent) { this.SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = this.position, s = this.lossyScale;
            Quaternion r = this.rotation;
            if (this.parentValue != null)
            {
                this.parentValue.children.Remove(this);
            }
            this.parentValue = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                this.position = p;
                this.rotation = r;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                this.localScale = new Vector3(ps.x == 0 ? s.x : s.x / ps.x, ps.y == 0 ? s.y : s.y / ps.y, ps.z == 0 ? s.z : s.z / ps.z);
            }
        }

        public Transform GetChild(int index) { return this.children[index]; }

        /// <summary>A child by name, or a descendant by path ("a/b").</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// A root object reports 0 here; Unity gives its place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return this.parentValue == null ? 0 : this.parentValue.children.IndexOf(this); }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentValue)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

    }

    /// <summary>Base of the view's scripts. Coroutines run synchronously to their end when started.</summary>
    public class MonoBehaviour : Behaviour
    {
        private List<Coroutine> running = new List<Coroutine>();

        internal override Component Clone()
        {
            var copy = (MonoBehaviour)base.Clone();
            copy.running = new List<Coroutine>();
            return copy;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // It runs even when the object is inactive; Unity refuses to start a coroutine there
            // and logs an error.
            var co = new Coroutine(routine);
            this.running.Add(co);
            co.Run(() => this.destroyed);
            this.running.Remove(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            this.CallMessage(methodName, value, out object routine);
            return this.StartCoroutine((IEnumerator)routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in this.running.Where(c => c.routine == routine))
            {
                co.stopped = true;
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in this.running.Where(c => c.routine != null && c.routine.GetType().Name.StartsWith("<" + methodName + ">")))
            {
                co.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in this.running)
            {
                co.stopped = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A started coroutine; it has already run to its end (or to its stop) when StartCoroutine returns: frames and
    /// waits it yields pass at once. What it throws is logged and ends it, as Unity does.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        internal bool stopped;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        internal void Run(Func<bool> ownerGone)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(this.routine);
            while (stack.Count > 0 && !this.stopped && !ownerGone())
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
            }
        }
    }

    /// <summary>Coroutines run at once here, so the seconds pass at once.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds) { }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
