// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
namespace Sellelia.SabreCSG
{
    /// <summary>
    /// The library's ready-to-use model component.
    /// </summary>
    public class CSGModel : CSGModelBase
    {
    }
}
