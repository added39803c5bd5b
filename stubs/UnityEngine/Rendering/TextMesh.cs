// Stand-in for the Unity engine: Font and TextMesh (3D text; holds its text, draws nothing).
namespace UnityEngine
{
    /// <summary>A font by name.</summary>
    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public Material material { get; set; }
        public int fontSize { get; set; }
        public bool dynamic { get { return true; } }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            Font f = new Font(fontname);
            f.fontSize = size;
            return f;
        }
    }

    /// <summary>Text shown in the 3D scene.</summary>
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float offsetZ { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
    }

    /// <summary>Animation state machine player; no animation runs here.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    /// <summary>The mouse cursor's look and lock state.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
