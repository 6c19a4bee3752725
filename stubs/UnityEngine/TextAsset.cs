// Stand-in for Unity's TextAsset (UnityEngine): the content of a file under Resources/.
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary file loaded by Resources.Load.</summary>
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        /// <summary>The content read as UTF-8 (a byte order mark is dropped).</summary>
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
