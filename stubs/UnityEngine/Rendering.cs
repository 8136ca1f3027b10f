// Stand-in for Unity's rendering, camera, lights, particles, animation and audio (not the engine): components that hold what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[] { new Material() };
        private bool _instanced;

        public bool enabled { get; set; } = true;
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

        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindObjects(typeof(Camera)))
                {
                    Camera camera = (Camera)o;
                    if (camera.enabled && camera.CompareTag("MainCamera"))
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
        public void Clear(bool withChildren) { }

        private void Set(bool playing, bool withChildren)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps._playing = playing;
            }
        }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public struct AnimatorStateInfo
    {
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] private readonly Dictionary<int, string> _states = new Dictionary<int, string>();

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

        public void SetTrigger(string name) { _parameters[name] = true; }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { _parameters[name] = value; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (string name in _parameters.Keys)
                {
                    list.Add(new AnimatorControllerParameter { name = name });
                }
                return list.ToArray();
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { _states[Mathf.Max(layer, 0)] = stateName; }

        public bool HasState(int layerIndex, int stateID)
        {
            string name;
            return _states.TryGetValue(layerIndex, out name) && StringToHash(name) == stateID;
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

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class QualitySettings
    {
        public static int GetQualityLevel() { return 2; }
    }
}
