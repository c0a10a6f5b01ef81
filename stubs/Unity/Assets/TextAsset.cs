// Stand-in for UnityEngine.TextAsset (engine substitute for running the scripts outside Unity).
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }

        public override string ToString() => text;
    }
}
