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

        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = Alive(a), aliveB = Alive(b);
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

        public static void Destroy(Object obj, float t = 0f)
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
                    c.destroyed = true;
                }
                go.transform.SetParent(null);
                AllGameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    return;
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { Destroy(obj); }

        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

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

        public static T Instantiate<T>(T original) where T : Object { return (T)Copy(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Copy(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Copy(original, parent, worldPositionStays); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Copy(original, parent, false);
            Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        /// <summary>A GameObject is copied with its components and children; references inside the copied tree are pointed at the copies.</summary>
        private static Object Copy(Object original, Transform parent, bool worldPositionStays)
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
                return plain;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.keepOnLoad = false;
            copy.transform.SetParent(parent, worldPositionStays);
            foreach (Object o in map.Values.ToList())
            {
                if (o is Component c)
                {
                    RemapFields(c, map);
                }
            }
            foreach (Object o in map.Values.ToList())
            {
                if (o is Component c && !(c is Transform))
                {
                    c.SendAwake();
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.activeSelfValue = source.activeSelfValue;
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc;
                if (c is Transform ct)
                {
                    cc = copy.transform;
                    copy.transform.localPosition = ct.localPosition;
                    copy.transform.localRotation = ct.localRotation;
                    copy.transform.localScale = ct.localScale;
                }
                else
                {
                    cc = c.Clone();
                    cc.gameObjectValue = copy;
                    copy.components.Add(cc);
                }
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped) && f.FieldType.IsInstanceOfType(mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            this.components.Add(new Transform { gameObjectValue = this });
            AllGameObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                this.AddComponent(t);
            }
        }

        public Transform transform { get { return (Transform)this.components[0]; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return this.activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return this.activeSelfValue && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) { this.activeSelfValue = value; }

        public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

        /// <summary>Makes the component and sends it Awake and (when active and enabled) OnEnable, as Unity does.</summary>
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectValue = this;
            this.components.Add(c);
            c.SendAwake();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)this.GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return this.components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

        public Component GetComponent(string type) { return this.components.FirstOrDefault(c => c.GetType().Name == type); }

        public T[] GetComponents<T>() { return this.components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return this.GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            this.Collect(found, includeInactive);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            this.Collect(result, includeInactive);
            return result.ToArray();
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

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        /// <summary>Calls the method of that name on every component that has one.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in this.components.ToList())
            {
                c.CallMessage(methodName, value);
            }
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in this.GetComponentsInChildren<Component>())
            {
                c.CallMessage(methodName, value);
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

        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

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

        public string tag { get { return this.gameObjectValue.tag; } set { this.gameObjectValue.tag = value; } }

        public bool CompareTag(string tag) { return this.gameObjectValue.tag == tag; }

        public T GetComponent<T>() { return this.gameObjectValue.GetComponent<T>(); }

        public Component GetComponent(Type type) { return this.gameObjectValue.GetComponent(type); }

        public Component GetComponent(string type) { return this.gameObjectValue.GetComponent(type); }

        public T[] GetComponents<T>() { return this.gameObjectValue.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return this.gameObjectValue.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return this.gameObjectValue.GetComponentsInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive, List<T> result) { return this.gameObjectValue.GetComponentsInChildren<T>(includeInactive, result); }

        public T GetComponentInParent<T>() { return this.gameObjectValue.GetComponentInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return this.gameObjectValue.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { this.gameObjectValue.SendMessage(methodName, value, options); }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { this.gameObjectValue.BroadcastMessage(methodName, value, options); }

        internal virtual Component Clone() { return (Component)this.MemberwiseClone(); }

        internal void SendAwake()
        {
            this.CallMessage("Awake", null);
            if (this.gameObjectValue.activeInHierarchy && (!(this is Behaviour b) || b.enabled))
            {
                this.CallMessage("OnEnable", null);
            }
        }

        /// <summary>Calls a message method (any access, inherited too) taking no or one argument; what it throws is logged, as Unity does.</summary>
        internal object CallMessage(string methodName, object value)
        {
            for (Type t = this.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1)
                    {
                        try
                        {
                            return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException, this);
                            return null;
                        }
                    }
                }
            }
            return null;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled { get { return this.enabled && this.gameObject.activeInHierarchy; } }
    }

    public class Transform : Component, IEnumerable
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

        public Vector3 eulerAngles { get { return this.rotation.eulerAngles; } set { this.rotation = Quaternion.Euler(value); } }

        public Vector3 localEulerAngles { get { return this.localRotation.eulerAngles; } set { this.localRotation = Quaternion.Euler(value); } }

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

        public Transform FindChild(string name) { return this.Find(name); }

        public int GetSiblingIndex() { return this.parentValue == null ? 0 : this.parentValue.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (this.parentValue != null)
            {
                this.parentValue.children.Remove(this);
                this.parentValue.children.Insert(Math.Min(Math.Max(index, 0), this.parentValue.children.Count), this);
            }
        }

        public void SetAsFirstSibling() { this.SetSiblingIndex(0); }

        public void SetAsLastSibling() { this.SetSiblingIndex(int.MaxValue); }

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

        public void DetachChildren()
        {
            foreach (Transform child in this.children.ToList())
            {
                child.SetParent(null);
            }
        }

        public IEnumerator GetEnumerator() { return this.children.ToList().GetEnumerator(); }
    }

    /// <summary>Base of the view's scripts. Coroutines run synchronously to their end when started.</summary>
    public class MonoBehaviour : Behaviour
    {
        private List<Coroutine> running = new List<Coroutine>();
        private HashSet<string> invoking = new HashSet<string>();

        internal override Component Clone()
        {
            var copy = (MonoBehaviour)base.Clone();
            copy.running = new List<Coroutine>();
            copy.invoking = new HashSet<string>();
            return copy;
        }

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine);
            this.running.Add(co);
            try
            {
                co.Run(() => this.destroyed);
            }
            finally
            {
                this.running.Remove(co);
            }
            return co;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return this.StartCoroutine((IEnumerator)this.CallMessage(methodName, value));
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

        /// <summary>No clock runs here: the method is called at once.</summary>
        public void Invoke(string methodName, float time) { this.CallMessage(methodName, null); }

        /// <summary>Calls the method once at once and keeps it marked as repeating until CancelInvoke.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            this.invoking.Add(methodName);
            this.CallMessage(methodName, null);
        }

        public void CancelInvoke() { this.invoking.Clear(); }

        public void CancelInvoke(string methodName) { this.invoking.Remove(methodName); }

        public bool IsInvoking(string methodName) { return this.invoking.Contains(methodName); }

        public bool IsInvoking() { return this.invoking.Count > 0; }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A started coroutine; it has already run to its end (or to its stop) when StartCoroutine returns. Each
    /// <c>yield return null</c> counts as one frame of Time, a WaitForSeconds as its seconds. What it throws is logged and ends
    /// it, as Unity does.</summary>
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
                else if (top.Current == null)
                {
                    Time.time += Time.deltaTime;
                }
                else if (top.Current is WaitForSeconds wait)
                {
                    Time.time += wait.seconds;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds) { this.seconds = seconds; }

        internal readonly float seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
