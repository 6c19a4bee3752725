// Stand-in for Unity's Material (UnityEngine): a shader with named parameters that are kept, not drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameters that shaders set so they can be read back.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetFloat(string name, float value) { _floats[name] = value; }

        public void SetColor(string name, Color value) { _colors[name] = value; }
    }
}
