// Stand-in for the Unity engine's TextAsset: the text of a file loaded through Resources or an AssetBundle.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_Text;

        internal TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
