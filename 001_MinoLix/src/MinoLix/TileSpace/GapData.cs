using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// The grout of one tile: the edges of the unit tile that carry a gap, the gap width in meters
    /// and its colour.
    /// </summary>
    public class GapData
    {
        /// <summary>
        /// One gap edge, from Start to End in the unit tile.
        /// </summary>
        public class SubGapData
        {
            public Vector2 Start { get; set; }

            public Vector2 End { get; set; }
        }

        /// <summary>
        /// Gap width in meters; 2 mm until set.
        /// </summary>
        public float Width { get; set; } = 0.002f;

        public Color Color { get; set; } = Color.gray;

        public List<SubGapData> SubDatas { get; set; } = new List<SubGapData>();

        /// <summary>
        /// A copy with its own edge list.
        /// </summary>
        public GapData Copy()
        {
            GapData data = new GapData { Width = Width, Color = Color };
            for (int i = 0; i < SubDatas.Count; i++)
            {
                data.SubDatas.Add(new SubGapData { Start = SubDatas[i].Start, End = SubDatas[i].End });
            }
            return data;
        }
    }
}
