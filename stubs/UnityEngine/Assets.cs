// Stand-in for Unity's asset types (not the engine): text, art, materials and sound as plain holders.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return _bytes; } }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// Empty in this stub: the texture is left unchanged, unlike Unity, which copies the given
        /// region of the active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, created and cached on first request, unlike Unity, which
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        [NonSerialized] private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            _properties = new Dictionary<string, object>(source._properties);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        private T Get<T>(string name, T fallback)
        {
            object v;
            return _properties.TryGetValue(name, out v) && v is T ? (T)v : fallback;
        }

        public void SetColor(string name, Color value) { _properties[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { _properties[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { _properties[name] = (float)value; }
        public int GetInt(string name) { return (int)Get(name, 0f); }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2)
        {
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
