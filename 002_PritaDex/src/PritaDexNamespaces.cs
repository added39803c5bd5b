// Namespaces of the library that the application imports (using directives in House.cs,
// GoodsContextMenuModel.cs, WallLengthInputView.cs, SettingView.cs, CubboardEditState.cs,
// Draw2DView.ShowAndLeftButton.cs, RenderCameraSettingView.cs, NewCupboardEditModel.cs) but takes no type from.
// A namespace reaches another assembly only through a type in it, so each holds its NamespaceDoc.
namespace PritaDex.Tween
{
    /// <summary>Tweening helpers of the library; the application uses none of them.</summary>
    internal static class NamespaceDoc { }
}

namespace PritaDex.Json
{
    /// <summary>JSON helpers of the library; the application uses none of them.</summary>
    internal static class NamespaceDoc { }
}

namespace PritaDex.HSP.CAD
{
    /// <summary>CAD helpers of the library; the application uses none of them.</summary>
    internal static class NamespaceDoc { }
}

namespace PritaDex.Framework
{
    /// <summary>Framework helpers of the library; the application uses none of them.</summary>
    internal static class NamespaceDoc { }
}

namespace PritaDexWrapper
{
    /// <summary>Native wrappers of the library; the application uses none of them.</summary>
    internal static class NamespaceDoc { }
}

namespace PritaDexWrapper.VO
{
    /// <summary>Value objects of the native wrappers; the application uses none of them.</summary>
    internal static class NamespaceDoc { }
}
