using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// The pieces one tile is made of. Piece outlines are given in the unit tile (0..1 on both
    /// axes) and are scaled to the tile size when laid.
    /// </summary>
    public class ComposeData
    {
        /// <summary>
        /// One piece: its outline in the unit tile and its material slot.
        /// </summary>
        public class SubComposeData
        {
            public int MatIdx { get; set; }

            public Vector2[] Vertices { get; set; }
        }

        public List<SubComposeData> SubDatas { get; set; } = new List<SubComposeData>();

        /// <summary>
        /// A copy with its own pieces and outline arrays.
        /// </summary>
        public ComposeData Copy()
        {
            ComposeData data = new ComposeData();
            for (int i = 0; i < SubDatas.Count; i++)
            {
                data.SubDatas.Add(new SubComposeData
                {
                    MatIdx = SubDatas[i].MatIdx,
                    Vertices = SubDatas[i].Vertices != null ? (Vector2[])SubDatas[i].Vertices.Clone() : null,
                });
            }
            return data;
        }
    }
}
