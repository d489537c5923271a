// Stand-in for UnityEngine.Material: a shader and the values set on it, kept by property name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        /// <summary>A copy of the material's shader and values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Values = new Dictionary<string, object>(source.m_Values);
        }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;

        public float GetFloat(string name) => Get(name, 0f);
        public int GetInt(string name) => (int)Get(name, 0f);
        public Color GetColor(string name) => Get(name, default(Color));
        public Texture GetTexture(string name) => Get<Texture>(name, null);

        T Get<T>(string name, T fallback) => m_Values.TryGetValue(name, out object value) && value is T typed ? typed : fallback;
    }

    public class Texture : Object
    {
    }
}
