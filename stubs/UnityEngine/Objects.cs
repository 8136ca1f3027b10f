// Stand-in for Unity's object model (not the engine): Object, GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Object
    {
        private static int _nextId;

        [NonSerialized] private int _instanceId = ++_nextId;
        [NonSerialized] internal bool _destroyed;
        private string _name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        public int GetInstanceID() { return _instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
        public override int GetHashCode() { return _instanceId; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            return xNull || yNull ? xNull == yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static Object Instantiate(Object original) { return EngineLoop.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return EngineLoop.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return EngineLoop.Clone(original, parent, instantiateInWorldSpace, null, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineLoop.Clone(original, null, false, position, rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return EngineLoop.Clone(original, parent, false, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static void Destroy(Object obj) { EngineLoop.MarkDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineLoop.MarkDestroy(obj, t); }
        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindObjects(type))
            {
                return o;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(EngineLoop.FindObjects(type)).ToArray(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in EngineLoop.FindObjects(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            SetName(name);
            Attach(new Transform());
            EngineLoop.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            if (component is Transform)
            {
                _transform = (Transform)component;
                _components.Insert(0, component);
            }
            else
            {
                _components.Add(component);
            }
            if (component is MonoBehaviour)
            {
                EngineLoop.Register((MonoBehaviour)component);
            }
            else if (component is Collider)
            {
                EngineLoop.Register((Collider)component);
            }
            else if (component is Animator)
            {
                EngineLoop.Register((Animator)component);
            }
            else if (component is Rigidbody)
            {
                EngineLoop.Register((Rigidbody)component);
            }
            else if (component is Camera)
            {
                Camera.Register((Camera)component);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares the strings; in
        /// Unity, setting or comparing a tag that is not defined in the project's tag list raises
        /// an error.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        /// <summary>
        /// Any int is kept as the layer here, unlike Unity, which rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }

        // Whether the object is active in its tree and in the scene, kept until the scene's hierarchy changes.
        private static int _hierarchyVersion;
        private int _stateVersion = -1;
        private bool _activeInTree;
        private bool _inScene;

        internal static void HierarchyChanged() { _hierarchyVersion++; }

        private void RefreshState()
        {
            if (_stateVersion != _hierarchyVersion)
            {
                _activeInTree = _activeSelf && (_transform._parent == null || _transform._parent._gameObject.ActiveInTree);
                _inScene = !_destroyed && !_transform.root._gameObject._isAsset;
                _stateVersion = _hierarchyVersion;
            }
        }

        internal bool ActiveInTree { get { RefreshState(); return _activeInTree; } }

        internal bool InScene { get { RefreshState(); return _inScene; } }

        internal bool IsLive { get { return ActiveInTree && InScene; } }

        public bool activeInHierarchy { get { return ActiveInTree; } }

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            bool before = IsLive;
            _activeSelf = value;
            HierarchyChanged();
            if (before != IsLive)
            {
                EngineLoop.ActiveChanged(this, !before);
            }
        }

        public bool CompareTag(string tag) { return _tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType) { return EngineLoop.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() { return ToArray<T>(Collect(typeof(T), false, true, false)); }

        public Component[] GetComponents(Type type) { return Collect(type, false, true, false).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = Collect(type, true, includeInactive, false);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(Collect(typeof(T), true, includeInactive, false)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Collect(type, true, includeInactive, false).ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            List<Component> list = Collect(type, false, false, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return ToArray<T>(Collect(typeof(T), false, includeInactive, true)); }

        private List<Component> Collect(Type type, bool children, bool includeInactive, bool parents)
        {
            List<Component> list = new List<Component>();
            if (parents)
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    t._gameObject.CollectOwn(type, includeInactive, list);
                }
            }
            else if (children)
            {
                CollectTree(type, includeInactive, list);
            }
            else
            {
                CollectOwn(type, true, list);
            }
            return list;
        }

        private void CollectOwn(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !ActiveInTree)
            {
                return;
            }
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
        }

        private void CollectTree(Type type, bool includeInactive, List<Component> list)
        {
            CollectOwn(type, includeInactive, list);
            foreach (Transform child in _transform._children)
            {
                child._gameObject.CollectTree(type, includeInactive, list);
            }
        }

        private static T[] ToArray<T>(List<Component> list)
        {
            T[] array = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                array[i] = (T)(object)list[i];
            }
            return array;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineLoop.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.name != parts[0] || (fromRoot && go._transform._parent != null))
                {
                    continue;
                }
                Transform found = rest.Length == 0 ? go._transform : go._transform.Find(rest);
                if (found != null && found._gameObject.ActiveInTree)
                {
                    return found._gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        internal override string GetName() { return _gameObject != null ? _gameObject.name : base.GetName(); }
        internal override void SetName(string value)
        {
            if (_gameObject != null) _gameObject.name = value; else base.SetName(value);
        }

        internal virtual void OnAttached() { }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject._transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren(type, includeInactive);
        }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                if (_gameObject != null && _gameObject.IsLive)
                {
                    EngineLoop.EnabledChanged(this, value);
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.ActiveInTree; } }
    }
}
