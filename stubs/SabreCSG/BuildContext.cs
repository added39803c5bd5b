// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
namespace Sellelia.SabreCSG
{
    /// <summary>
    /// What the last build left behind.
    /// </summary>
    public class BuildContext
    {
        /// <summary>Indexed by Polygon.UniqueIndex; null where a face was not drawn.</summary>
        public PolygonEntry[] VisualPolygonIndex = new PolygonEntry[0];
    }
}
