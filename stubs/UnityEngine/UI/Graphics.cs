// Stand-in for Unity's UI (not Unity itself): what an Image and a Text show, as data.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text;
    }
}
