// Stand-in for Unity's Shader (UnityEngine): a named shader that draws nothing.
namespace UnityEngine
{
    /// <summary>A shader known by its name only.</summary>
    public class Shader : Object
    {
        Shader(string name)
        {
            this.name = name;
        }

        /// <summary>Always gives a shader of that name (there are no shader files to miss).</summary>
        public static Shader Find(string name)
        {
            return new Shader(name);
        }
    }
}
