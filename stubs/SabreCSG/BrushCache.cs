// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using System.Collections.Generic;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// A brush's polygons in model space and what the last build made of them. Read on worker
    /// threads (AsyncBrushCacheUpdator), so it touches no engine object.
    /// </summary>
    public class BrushCache
    {
        /// <summary>The polygons as of the last RecachePolygons.</summary>
        public Polygon[] Polygons { get; private set; } = new Polygon[0];

        public CSGMode Mode { get; private set; }

        /// <summary>Whether the brush was active and enabled when last cached.</summary>
        public bool Enabled { get; private set; }

        /// <summary>Set once the brush is destroyed.</summary>
        public bool Destroyed { get; internal set; }

        /// <summary>
        /// Always false: with no boolean cuts there is no intersection work left running.
        /// </summary>
        public bool IsRecalculating
        {
            get { return false; }
        }

        /// <summary>The polygons the last build drew for this brush (no cuts: whole faces).</summary>
        public List<Polygon> BuiltVisualPolygons { get; } = new List<Polygon>();

        internal void Set(Polygon[] polygons, CSGMode mode, bool bEnabled, bool bMarkUnbuilt)
        {
            Polygons = polygons;
            Mode = mode;
            Enabled = bEnabled;
            if (bMarkUnbuilt)
            {
                BuiltVisualPolygons.Clear();
            }
        }

        /// <summary>
        /// The library works out here which brushes cut this one. The stand-in makes no cuts, so
        /// there is nothing to work out; the call is accepted for its callers.
        /// </summary>
        public void RecalculateIntersections(List<BrushCache> caches, bool bRootChange)
        {
        }
    }
}
