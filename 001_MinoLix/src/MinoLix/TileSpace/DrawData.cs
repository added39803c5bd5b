using PritaDex.OM.GPCWrapper;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// One piece of a tile preview: its triangle strips, the UVs of the first strip's points and
    /// its material slot.
    /// </summary>
    public class DrawData
    {
        public int MatIdx { get; set; }

        public Tristrip Tristrip { get; set; }

        public Vector2[] UVs { get; set; }
    }
}
