// Stand-in for Unity's rendering, camera, lights, particles, animation and audio (not the engine): components that hold what is set on them; the Animator plays the clips its states are handed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[] { new Material() };
        private bool _instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Gives a box of zero size centred on the transform, unlike Unity, where bounds enclose
        /// the rendered geometry in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; _instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); _instanced = false; }
        }

        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; _instanced = true; }
        }

        private void Instance()
        {
            if (_instanced)
            {
                return;
            }
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i] != null)
                {
                    _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                }
            }
            _instanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // The cameras made so far, in the order they were made (destroyed ones are dropped as they are met).
        private static readonly List<Camera> _cameras = new List<Camera>();

        internal static void Register(Camera camera) { _cameras.Add(camera); }

        public static Camera main
        {
            get
            {
                _cameras.RemoveAll(c => c._destroyed);
                foreach (Camera camera in _cameras)
                {
                    if (camera.enabled && camera.gameObject.ActiveInTree && camera.gameObject.InScene && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private Vector2 Extent(float depth)
        {
            float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = Extent(p.z);
            return new Vector3((p.x / e.x + 1f) * 0.5f, (p.y / e.y + 1f) * 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 e = Extent(position.z);
            Vector3 p = new Vector3((position.x * 2f - 1f) * e.x, (position.y * 2f - 1f) * e.y, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which renders the camera's view, into
        /// targetTexture when one is set.
        /// </summary>
        public void Render() { }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane + 1f));
            return new Ray(orthographic ? near : transform.position, far - near);
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool _playing;

        public float duration { get; private set; } = 5f;
        public bool isPlaying { get { return _playing; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { Set(true, withChildren); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Set(false, withChildren); }
        /// <summary>
        /// Leaves the system as it is, unlike Unity, which removes the particles already emitted.
        /// </summary>
        public void Clear(bool withChildren) { }

        private void Set(bool playing, bool withChildren)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps._playing = playing;
            }
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;

        public AnimationEvent() { }

        public AnimationEvent(float time, string functionName, string stringParameter = null)
        {
            this.time = time;
            this.functionName = functionName;
            this.stringParameter = stringParameter;
        }
    }

    public class AnimationClip : Object
    {
        public float length;

        public AnimationClip() { }

        public AnimationClip(string name, float length, params AnimationEvent[] events)
        {
            this.name = name;
            this.length = length;
            this.events = events;
        }

        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public struct AnimatorStateInfo
    {
    }

    // The controller asset's states, handed in by the start (AddState); each frame the current state's clip plays
    // and its events are sent to the animator's object, as Unity's animation events are.
    public class Animator : Behaviour
    {
        [Serializable]
        private class State
        {
            public string name;
            public AnimationClip clip;
            public string condition;
            public string next;
            public StateMachineBehaviour[] behaviours;
        }

        private List<State> _states = new List<State>();
        [NonSerialized] private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] private readonly List<KeyValuePair<State, float>> _pending = new List<KeyValuePair<State, float>>();
        [NonSerialized] private readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] private State _current;
        [NonSerialized] private float _time;
        [NonSerialized] private bool _fresh;
        [NonSerialized] private bool _running;

        public float speed { get; set; } = 1f;

        public void AddState(string state, AnimationClip clip, string condition = null, string next = null, params StateMachineBehaviour[] behaviours)
        {
            _states.Add(new State { name = state, clip = clip, condition = condition, next = next, behaviours = behaviours });
        }

        /// <summary>
        /// A simple polynomial hash of the characters, so the ids it gives need not match those
        /// Unity returns for the same name.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 23;
                foreach (char c in name)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }

        private T Get<T>(string name)
        {
            object v;
            return _parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T);
        }

        private State Find(Predicate<State> match)
        {
            return _states.Find(match);
        }

        private void Queue(string condition)
        {
            State s = Find(x => x.condition == condition);
            if (s != null)
            {
                _pending.Add(new KeyValuePair<State, float>(s, 0f));
            }
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
            _triggers.Add(name);
            Queue(name);
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
            if (value)
            {
                Queue(name);
            }
        }

        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
            Queue(name + "=" + value);
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<string> names = new List<string>(_parameters.Keys);
                foreach (State s in _states)
                {
                    string n = s.condition == null ? null : s.condition.Split('=')[0];
                    if (n != null && !names.Contains(n))
                    {
                        names.Add(n);
                    }
                }
                return names.ConvertAll(n => new AnimatorControllerParameter { name = n }).ToArray();
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        /// <summary>
        /// The layer argument is ignored here and states are looked up by name in one list, unlike
        /// Unity, which plays the state in the given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            State s = Find(x => x.name == stateName);
            if (s != null)
            {
                _pending.Add(new KeyValuePair<State, float>(s, normalizedTime));
            }
        }

        /// <summary>
        /// layerIndex is ignored here, unlike Unity, which only looks in that layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            return Find(x => StringToHash(x.name) == stateID) != null;
        }

        private void Enter(State s, float normalizedTime)
        {
            if (_current != null)
            {
                foreach (StateMachineBehaviour b in _current.behaviours)
                {
                    // Behaviours get an empty AnimatorStateInfo and layer 0 here, unlike Unity,
                    // which passes the state's real info and layer index.
                    b.OnStateExit(this, new AnimatorStateInfo(), 0);
                }
            }
            if (s.condition != null && _triggers.Remove(s.condition))
            {
                _parameters[s.condition] = false;
            }
            _current = s;
            _time = s.clip != null ? s.clip.length * normalizedTime : 0f;
            _fresh = true;
            foreach (StateMachineBehaviour b in s.behaviours)
            {
                b.OnStateEnter(this, new AnimatorStateInfo(), 0);
            }
        }

        // One frame of the animator: the first run enters the default state, set triggers/bools/integers and Play
        // enter theirs, then the clip's time moves on and the events it passes are sent; at its end the next state follows.
        internal void Advance(float deltaTime)
        {
            if (!enabled || !gameObject.IsLive)
            {
                _running = false;
                _current = null;
                _pending.Clear();
                return;
            }
            if (!_running)
            {
                _running = true;
                State first = Find(x => x.condition == null);
                if (first != null)
                {
                    Enter(first, 0f);
                }
            }
            while (_pending.Count > 0)
            {
                KeyValuePair<State, float> p = _pending[0];
                _pending.RemoveAt(0);
                Enter(p.Key, p.Value);
            }
            if (_current == null || _current.clip == null)
            {
                return;
            }
            State state = _current;
            float from = _time;
            float to = Mathf.Min(from + deltaTime * speed, state.clip.length);
            bool fresh = _fresh;
            if (!fresh && from >= state.clip.length)
            {
                return;
            }
            _time = to;
            _fresh = false;
            foreach (AnimationEvent e in state.clip.events)
            {
                if ((fresh ? e.time >= from : e.time > from) && e.time <= to)
                {
                    gameObject.SendMessage(e.functionName, e.stringParameter ?? "", SendMessageOptions.RequireReceiver);
                    if (_current != state)
                    {
                        return;
                    }
                }
            }
            if (to >= state.clip.length && state.next != null)
            {
                State next = Find(x => x.name == state.next);
                if (next != null)
                {
                    Enter(next, 0f);
                }
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying only changes through Play and Stop here, so it stays true after a non-looping
        /// clip would have ended, unlike Unity.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws in the Scene view while gizmos are
        /// being drawn.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Always 2 here, unlike Unity, which returns the quality level currently in use.
        /// </summary>
        public static int GetQualityLevel() { return 2; }
    }
}
