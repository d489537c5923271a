// Stand-in for UnityEngine.Material: a shader, its render queue (-1 for the shader's own) and the values
// and keywords set on it, kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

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
            renderQueue = source.renderQueue;
            m_Values = new Dictionary<string, object>(source.m_Values);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureScale
        {
            get => Get("_MainTex_ST_Scale", new Vector2(1f, 1f));
            set => SetTextureScale("_MainTex", value);
        }

        public Vector2 mainTextureOffset
        {
            get => Get("_MainTex_ST_Offset", new Vector2(0f, 0f));
            set => SetTextureOffset("_MainTex", value);
        }

        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetMatrix(string name, Matrix4x4 value) => m_Values[name] = value;
        public void SetFloatArray(string name, float[] values) => m_Values[name] = (float[])values.Clone();
        public void SetVectorArray(string name, Vector4[] values) => m_Values[name] = (Vector4[])values.Clone();
        public void SetVectorArray(string name, List<Vector4> values) => m_Values[name] = values.ToArray();
        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST_Scale"] = value;
        public void SetTextureOffset(string name, Vector2 value) => m_Values[name + "_ST_Offset"] = value;

        public Vector4 GetVector(string name) => Get(name, default(Vector4));
        public Matrix4x4 GetMatrix(string name) => Get(name, Matrix4x4.identity);
        public Vector4[] GetVectorArray(string name) => Get<Vector4[]>(name, null);
        public float[] GetFloatArray(string name) => Get<float[]>(name, null);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        /// <summary>Makes the material the one to draw with; the stand-in draws nothing, so it only says yes.</summary>
        public bool SetPass(int pass) => true;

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

    /// <summary>Values for one renderer, laid over those of its materials.</summary>
    public sealed class MaterialPropertyBlock
    {
        /// <summary>
        /// Only colours can be set and read. Unity's block also takes floats, vectors, matrices,
        /// textures and arrays.
        /// </summary>
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => m_Values[name] = value;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out object value) && value is Color c ? c : default;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Values.Clear();
            foreach (var pair in other.m_Values) m_Values[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// Empty here. Unity's Texture carries its width, height, filter and wrap settings.
    /// </summary>
    public class Texture : Object
    {
    }
}
