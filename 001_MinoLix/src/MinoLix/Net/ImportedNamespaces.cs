// The request files import these namespaces (using directives) but take no type from them; a
// namespace exists only where a type is declared, so each gets one empty marker class here.

namespace MinoLix.Http
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.Message
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}



namespace MinoLix.Client.Gimo
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.Content.Entity
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.Scene
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.UI
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.View
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.DatabaseDBHelper
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}

namespace MinoLix.Game.Scene.HouseModel
{
    /// <summary>
    /// Marker that declares the namespace; it holds nothing.
    /// </summary>
    internal static class NetworkImports
    {
    }
}
