// Stand-in for Unity's player loop (not the engine): the host class that runs frames, lifecycle, coroutines, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Collider> _colliders = new List<Collider>();
        private static readonly List<Animator> _animators = new List<Animator>();
        private static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int _fixedStep;
        private static bool _editing;

        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null && go.InScene)
                {
                    DestroyNow(go);
                }
            }
            _objects.Clear();
            _behaviours.Clear();
            _colliders.Clear();
            _animators.Clear();
            _bodies.Clear();
            Physics.Reset();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _assets.Clear();
            _fixedStep = 0;
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            Time.Reset();
        }

        public static void Tick(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            RunStarts();
            while (Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1E-06)
            {
                Time._fixedTime += Time.fixedDeltaTime;
                _fixedStep++;
                Time._inFixedStep = true;
                RunPhase("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.Fixed);
                Time._inFixedStep = false;
            }
            RunPhase("Update");
            ResumeCoroutines(Phase.Update);
            for (int i = 0; i < _animators.Count; i++)
            {
                if (!_animators[i]._destroyed)
                {
                    _animators[i].Advance(Time.deltaTime);
                }
            }
            RunPhase("LateUpdate");
            ResumeCoroutines(Phase.EndOfFrame);
            RunDestroys();
            _objects.RemoveAll(go => go._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            _colliders.RemoveAll(c => c._destroyed);
            _animators.RemoveAll(a => a._destroyed);
            _bodies.RemoveAll(b => b._destroyed);
            _coroutines.RemoveAll(c => c._done);
        }

        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++)
            {
                Tick(deltaTime);
            }
        }

        // What the Unity editor does for an editor tool that builds a prefab: the objects are made, their scripts don't run.
        public static void Edit(Action build)
        {
            _editing = true;
            try
            {
                build();
            }
            finally
            {
                _editing = false;
            }
        }

        public static void RegisterAsset(string path, Object asset)
        {
            GameObject go = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
            if (go != null)
            {
                go._isAsset = true;
                GameObject.HierarchyChanged();
            }
            _assets[path] = asset;
        }

        internal static Object RegisteredAsset(string path)
        {
            Object asset;
            return _assets.TryGetValue(path, out asset) ? asset : null;
        }

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static void Register(MonoBehaviour behaviour) { _behaviours.Add(behaviour); }

        internal static void Register(Collider collider) { _colliders.Add(collider); }

        internal static void Register(Animator animator) { _animators.Add(animator); }

        internal static void Register(Rigidbody body) { _bodies.Add(body); }

        // The scene's live rigidbodies, for the physics step.
        internal static IEnumerable<Rigidbody> Bodies()
        {
            for (int i = 0; i < _bodies.Count; ++i)
            {
                Rigidbody b = _bodies[i];
                if (!b._destroyed && b._gameObject.IsLive)
                {
                    yield return b;
                }
            }
        }

        // The colliders of the scene, for the physics queries.
        internal static IEnumerable<Collider> Colliders()
        {
            for (int i = 0; i < _colliders.Count; ++i)
            {
                Collider c = _colliders[i];
                if (!c._destroyed && c._gameObject.IsLive)
                {
                    yield return c;
                }
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.InScene)
                {
                    yield return go;
                }
            }
        }

        // Nothing runs while the callers walk this, so it walks the lists themselves (no copies: raycasts come often).
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            for (int i = 0; i < _objects.Count; ++i)
            {
                GameObject go = _objects[i];
                if (!go.ActiveInTree || !go.InScene)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                for (int n = 0; n < go._components.Count; ++n)
                {
                    Component c = go._components[n];
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        private static bool IsLive(MonoBehaviour b) { return !b._destroyed && b.enabled && b._gameObject.IsLive; }

        private static void RunStarts()
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (!b._started && b._awoken && IsLive(b))
                {
                    b._started = true;
                    IEnumerator routine = CallLifecycle(b, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(b, routine, null);
                    }
                }
            }
        }

        private static void RunPhase(string method)
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (b._started && IsLive(b))
                {
                    CallLifecycle(b, method);
                }
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (IsLive(b))
                {
                    CallLifecycle(b, "OnApplicationQuit");
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type.IsInstanceOfType(go._transform) ? go._transform : ReplaceTransform(go, type);
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            go.Attach(component);
            component.OnAttached();
            if (go.IsLive)
            {
                Activate(component);
            }
            return component;
        }

        private static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go._transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = t;
            }
            t._parent = old._parent;
            foreach (Transform child in old._children)
            {
                child._parent = t;
                t._children.Add(child);
                child.Changed();
            }
            go._components.Remove(old);
            old._destroyed = true;
            go.Attach(t);
            GameObject.HierarchyChanged();
            return t;
        }

        private static void Activate(Component component)
        {
            MonoBehaviour b = component as MonoBehaviour;
            if (b == null || b._destroyed || _editing)
            {
                return;
            }
            if (!b._awoken)
            {
                b._awoken = true;
                CallLifecycle(b, "Awake");
            }
            if (IsLive(b))
            {
                CallLifecycle(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive) { ActiveChanged(go, nowActive, true); }

        private static void ActiveChanged(GameObject go, bool nowActive, bool isRoot)
        {
            if (!isRoot && !go._activeSelf)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b._destroyed)
                {
                    continue;
                }
                if (nowActive)
                {
                    Activate(b);
                }
                else
                {
                    if (b.enabled)
                    {
                        CallLifecycle(b, "OnDisable");
                    }
                    StopCoroutines(b, co => true);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                ActiveChanged(child._gameObject, nowActive, false);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool enabled)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b != null)
            {
                if (enabled)
                {
                    Activate(b);
                }
                else
                {
                    // In this stub, OnDisable runs even when the game object is inactive. Unity
                    // calls OnDisable only for a behaviour that was enabled on an active object.
                    CallLifecycle(b, "OnDisable");
                }
            }
        }

        internal static void MarkDestroy(Object obj, float t)
        {
            if (obj != null)
            {
                _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time._time + t));
            }
        }

        private static void RunDestroys()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (KeyValuePair<Object, double> entry in _pendingDestroy.ToArray())
                {
                    if (entry.Value <= Time._time + 1E-06)
                    {
                        _pendingDestroy.Remove(entry);
                        DestroyNow(entry.Key);
                        any = true;
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (go == null && obj is Component)
            {
                Component c = (Component)obj;
                Retire(c, c._gameObject.IsLive);
                c._gameObject._components.Remove(c);
                return;
            }
            if (go == null)
            {
                obj._destroyed = true;
                return;
            }
            List<Transform> tree = new List<Transform>(go._transform.SelfAndDescendants());
            List<bool> live = tree.ConvertAll(t => t._gameObject.IsLive);
            for (int i = 0; i < tree.Count; i++)
            {
                foreach (Component c in tree[i]._gameObject._components.ToArray())
                {
                    Retire(c, live[i]);
                }
                tree[i]._gameObject._destroyed = true;
            }
            GameObject.HierarchyChanged();
            if (go._transform._parent != null)
            {
                go._transform._parent._children.Remove(go._transform);
            }
        }

        private static void Retire(Component c, bool live)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !b._destroyed)
            {
                if (live && b.enabled)
                {
                    CallLifecycle(b, "OnDisable");
                }
                if (b._awoken)
                {
                    CallLifecycle(b, "OnDestroy");
                }
                StopCoroutines(b, co => true);
            }
            c._destroyed = true;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = Shell(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.name = source.name + "(Clone)";
            Transform rt = root._transform;
            if (parent != null)
            {
                rt.Reparent(parent);
                if (worldPositionStays)
                {
                    rt.position = source._transform.position;
                    rt.rotation = source._transform.rotation;
                }
            }
            else
            {
                rt.localPosition = source._transform.position;
                rt.localRotation = source._transform.rotation;
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            if (root.IsLive)
            {
                ActiveChanged(root, true);
            }
            return (Object)map[original];
        }

        private static GameObject Shell(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go._activeSelf = source._activeSelf;
            GameObject.HierarchyChanged();
            map[source] = go;
            foreach (Component c in source._components)
            {
                if (c._destroyed)
                {
                    continue;
                }
                Component copy;
                if (c is Transform)
                {
                    copy = c.GetType() == typeof(Transform) ? go._transform : ReplaceTransform(go, c.GetType());
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in source._transform._children)
            {
                Shell(child._gameObject, map)._transform.Reparent(go._transform);
            }
            return go;
        }

        private static readonly object Skip = new object();

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    object value = CopyValue(f.GetValue(source), f.FieldType, map, depth);
                    if (value != Skip)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            // Any struct passes here and is copied whole, private fields included. Unity
            // serializes a custom struct only if it is marked Serializable, and then only its
            // public or SerializeField fields.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            // Arrays of arrays and lists of lists pass these checks and are copied, while Unity
            // does not serialize nested collections like these.
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        private static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (!IsSerializable(declared) || depth > 7)
            {
                return Skip;
            }
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Array)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(declared.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), declared.GetElementType(), map, depth + 1), i);
                }
                return copy;
            }
            if (value is IList)
            {
                Type element = declared.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, element, map, depth + 1));
                }
                return copy;
            }
            object instance = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(value.GetType(), true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        private static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            (Type, string, int) key = (type, name, parameters);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[key] = found;
            return found;
        }

        private static object Call(Object target, MethodInfo method, object value)
        {
            object[] args = null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                args = new[] { value != null && !type.IsInstanceOfType(value) && value is IConvertible && type.IsPrimitive ? Convert.ChangeType(value, type) : value };
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        private static object CallLifecycle(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            return m != null ? Call(b, m, null) : null;
        }

        internal static object CallByName(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = (value != null ? FindMethod(b.GetType(), name, 1) : null) ?? FindMethod(b.GetType(), name, 0);
            return m != null ? Call(b, m, value) : null;
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour) || c._destroyed)
                {
                    continue;
                }
                MethodInfo m = (value != null ? FindMethod(c.GetType(), name, 1) : null) ?? FindMethod(c.GetType(), name, 0);
                if (m != null)
                {
                    received = true;
                    Call(c, m, value);
                }
            }
            return received;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!owner._gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (co._owner == owner && match(co))
                {
                    co._done = true;
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co._done)
            {
                IEnumerator top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co._done = true;
                    Debug.LogException(e, co._owner);
                    return;
                }
                if (co._done)
                {
                    return;
                }
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0)
                    {
                        co._done = true;
                        foreach (Coroutine waiting in _coroutines.ToArray())
                        {
                            if (waiting._waitingOn == co && !waiting._done)
                            {
                                Step(waiting);
                            }
                        }
                    }
                    continue;
                }
                object current = top.Current;
                co._waitingOn = current;
                co._frame = Time.frameCount;
                co._fixedStep = _fixedStep;
                if (current is IEnumerator)
                {
                    co._stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is Coroutine && ((Coroutine)current)._done)
                {
                    continue;
                }
                if (current is WaitForSeconds)
                {
                    co._resumeTime = Time._time + ((WaitForSeconds)current)._seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object wait = co._waitingOn;
            if (wait is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (wait is WaitForFixedUpdate)
            {
                return phase == Phase.Fixed && co._fixedStep < _fixedStep;
            }
            if (phase != Phase.Update || co._frame >= Time.frameCount)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time._time + 1E-06 >= co._resumeTime;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait)._done;
            }
            if (wait is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)wait).keepWaiting;
            }
            return true;
        }

        private static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                bool ready;
                try
                {
                    ready = !co._done && Ready(co, phase);
                }
                catch (Exception e)
                {
                    co._done = true;
                    Debug.LogException(e, co._owner);
                    continue;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }
    }
}
