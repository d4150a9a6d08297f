// Stand-in for Unity's UI text, which can't be had here: it holds the text and draws nothing.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text;
}
