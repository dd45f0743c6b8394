// Stands in for the Unity engine (no engine runs here): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform, coroutines and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EngineStandIn;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name = "";
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other == null) return _destroyed;
            return other is Object o && this == o;
        }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroyed after t seconds of game time (at the end of the frame when t is 0).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

        /// <summary>The components of that type on active objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.LiveObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T self) found.Add(self);
                foreach (Component c in go._components)
                    if (c is T t && !c._destroyed) found.Add(t);
            }
            return found.ToArray();
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        private string _tag = "Untagged";
        private int _layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Transform()) { }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            _transform = transform;
            transform.gameObject = this;
            _components.Add(transform);
            Engine.RegisterObject(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is stored as the tag here, and null becomes "Untagged", unlike Unity, which
        /// throws when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
        /// <summary>
        /// Any integer is stored as the layer here, unlike Unity, which only accepts layers 0 to 31
        /// and reports an error otherwise.
        /// </summary>
        public int layer { get { return _layer; } set { _layer = value; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Activating wakes (Awake) the behaviours that had not been woken yet.</summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            // Only Awake is sent on activation here, unlike Unity, which also sends OnEnable to
            // enabled behaviours, and OnDisable when the object is deactivated.
            if (!wasActive && activeInHierarchy)
                Engine.AwakeHierarchy(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the component (the types its [RequireComponent] names first); Awake at once on an active object.</summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return _transform.BecomeRect(componentType);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            if (SingleInstance(componentType))
            {
                Component existing = GetComponent(componentType);
                if (existing != null) return existing;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            // Only Awake is sent for a new behaviour here, unlike Unity, which also calls OnEnable
            // at once on an active object.
            if (activeInHierarchy && component is MonoBehaviour behaviour)
                Engine.SendAwake(behaviour);
            return component;
        }

        private static bool SingleInstance(Type type)
        {
            return typeof(Renderer).IsAssignableFrom(type) || type == typeof(TextMesh) || type == typeof(Rigidbody2D);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour && !_isAsset)
                Engine.RegisterBehaviour(behaviour);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
                if (c is T t && !c._destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in _components)
                if (c is T t && !c._destroyed) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        /// <summary>This object first, then its children depth first; inactive children (and theirs) left out unless includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            foreach (Component c in go._components)
                if (c is T t && !c._destroyed) found.Add(t);
            foreach (Transform child in go._transform._children)
                if (includeInactive || child.gameObject._activeSelf)
                    Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>The first active object with that name (or path a/b/c from a root), in creation order.</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject go in Engine.LiveObjects)
                {
                    if (go._transform._parent != null || go.name != parts[0]) continue;
                    Transform found = go._transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) found = go._transform;
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveObjects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        /// <summary>The active objects with that tag, in creation order.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects)
                if (go._tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject._transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>
        /// Changing enabled only stores the flag here, unlike Unity, which sends OnEnable or
        /// OnDisable to the behaviour when the value changes.
        /// </summary>
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
    }

    /// <summary>
    /// A script. The engine calls its messages Awake, Start, Update, OnGUI and OnDestroy, found by name
    /// whether private or public.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        /// <summary>Runs the routine up to its first yield now, then on from frame to frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Position, rotation and scale, local to the parent; the world values follow the parents'.</summary>
    public class Transform : Component
    {
        internal Vector3 _localPosition = Vector3.zero;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>The world scale (exact while the parents are not rotated against each other).</summary>
        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Divide(unrotated.x, _localScale.x), Divide(unrotated.y, _localScale.y), Divide(unrotated.z, _localScale.z));
        }

        private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        /// <summary>Assigning keeps the world position, rotation and scale, as the engine does.</summary>
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            for (Transform t = newParent; t != null; t = t._parent)
                if (t == this) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (_parent != null) _parent._children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (!wasActive && gameObject.activeInHierarchy)
                Engine.AwakeHierarchy(gameObject);
        }

        public int childCount { get { return _children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, unlike Unity,
        /// which throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return _children[index]; }

        /// <summary>The child with that name (or path a/b), active or not.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                current = current._children.FirstOrDefault(c => !c._destroyed && c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>AddComponent&lt;RectTransform&gt; turns the object's Transform into a RectTransform, as the engine does.</summary>
        internal Transform BecomeRect(Type type)
        {
            if (type.IsInstanceOfType(this)) return this;
            Transform replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.gameObject = gameObject;
            replacement._localPosition = _localPosition;
            replacement._localRotation = _localRotation;
            replacement._localScale = _localScale;
            replacement._parent = _parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = replacement;
            foreach (Transform child in _children)
            {
                child._parent = replacement;
                replacement._children.Add(child);
            }
            _children.Clear();
            gameObject._components[gameObject._components.IndexOf(this)] = replacement;
            gameObject._transform = replacement;
            _destroyed = true;
            return replacement;
        }
    }

    /// <summary>A UI transform: a Transform with a size.</summary>
    public class RectTransform : Transform
    {
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// There are no anchors here, so the rectangle's size is sizeDelta alone, unlike Unity,
        /// where sizeDelta is added to the distance between the anchors.
        /// </summary>
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        /// <summary>The local rectangle around the pivot.</summary>
        public Rect rect { get { return new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y); } }
    }

    public class YieldInstruction { }

    /// <summary>A running routine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal long readyFrame;
        internal double readyTime;

        internal Coroutine() { }
    }

    /// <summary>Waits that many seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only one required type is held here, unlike Unity, whose RequireComponent also has
        /// m_Type1 and m_Type2 and constructors taking two or three types.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        /// <summary>
        /// Only the constructor taking a height exists here, unlike Unity, which also has a
        /// parameterless SpaceAttribute with a default height.
        /// </summary>
        public SpaceAttribute(float height) { this.height = height; }
    }

    /// <summary>A private field that Instantiate copies all the same.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
