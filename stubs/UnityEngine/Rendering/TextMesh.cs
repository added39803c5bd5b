// Stand-in for the Unity engine: TextMesh (3D text; holds its text, draws nothing) and Animator.
namespace UnityEngine
{
    /// <summary>Text shown in the 3D scene.</summary>
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
    }

    /// <summary>Animation state machine player; no animation runs here.</summary>
    public class Animator : Behaviour
    {
    }
}
