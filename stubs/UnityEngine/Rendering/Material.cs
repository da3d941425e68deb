// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: named property values kept as set;
// a shader is known by its name only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // Every shader name is taken as one of the build's: no shader code exists here.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || !shader)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

    }

    public class Material : Object
    {
        internal bool m_IsInstance;
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.m_Properties) m_Properties[p.Key] = p.Value;
        }

        Material() { }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }

        public Color GetColor(string name)
        {
            object value;
            if (m_Properties.TryGetValue(name, out value) && value is Color) return (Color)value;
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public void Clear() { m_Floats.Clear(); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            foreach (KeyValuePair<string, float> p in other.m_Floats) m_Floats[p.Key] = p.Value;
        }
    }
}
