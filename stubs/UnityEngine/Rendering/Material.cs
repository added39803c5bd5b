// Stand-in for the Unity engine: Shader, Material and MaterialPropertyBlock (data holders; no GPU).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader by name; nothing is compiled here.</summary>
    public sealed class Shader : Object
    {
        private Shader() { }

        /// <summary>A shader object for any name (the project's shaders are not shipped).</summary>
        public static Shader Find(string name)
        {
            // In this stub Find returns a new shader for any name, so it is never null. Unity
            // returns null when no shader with that name is found.
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }

    /// <summary>Shader plus named properties (colors, floats, vectors, textures).</summary>
    public class Material : Object
    {
        private Dictionary<string, object> m_dicProps = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy of source's shader and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_dicProps = new Dictionary<string, object>(source.m_dicProps);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        private T Get<T>(string key, T fallback)
        {
            object v;
            return m_dicProps.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        public void SetColor(string name, Color value) { m_dicProps[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { m_dicProps[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { m_dicProps[name] = (float)value; }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public void SetVector(string name, Vector4 value) { m_dicProps[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { m_dicProps[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }

        public void SetTextureScale(string name, Vector2 value)
        {
            Vector4 st = Get(name + "@ST", new Vector4(1f, 1f, 0f, 0f));
            m_dicProps[name + "@ST"] = new Vector4(value.x, value.y, st.z, st.w);
        }

        public Vector2 GetTextureScale(string name)
        {
            Vector4 st = Get(name + "@ST", new Vector4(1f, 1f, 0f, 0f));
            return new Vector2(st.x, st.y);
        }

        /// <summary>Activates a pass for GL drawing: nothing is drawn here; true.</summary>
        public bool SetPass(int pass) { return true; }

        internal override Object CloneAsset()
        {
            return new Material(this);
        }
    }

    /// <summary>Per-renderer property overrides.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_dicProps = new Dictionary<string, object>();

        public void Clear() { m_dicProps.Clear(); }
        public void SetColor(string name, Color value) { m_dicProps[name] = value; }
        public void SetFloat(string name, float value) { m_dicProps[name] = value; }
        public void SetVector(string name, Vector4 value) { m_dicProps[name] = value; }
        public void SetTexture(string name, Texture value) { m_dicProps[name] = value; }
    }
}
