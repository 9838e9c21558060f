// A stand-in for the Unity engine's UI text: see UnityEngine.cs.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text;
    public Material material;
}
