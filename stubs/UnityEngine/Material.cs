// Stand-in for Unity's Material (UnityEngine): a shader with named parameters that are kept, not drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameters that shaders set so they can be read back.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "Material" : shader.name;
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }
        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : Color.clear;
        }

        public void SetVector(string name, Vector4 value) { _vectors[name] = value; }
        public Vector4 GetVector(string name)
        {
            Vector4 value;
            return _vectors.TryGetValue(name, out value) ? value : Vector4.zero;
        }
    }
}
