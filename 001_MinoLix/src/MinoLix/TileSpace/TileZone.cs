using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// A zone laid with tiles: its outline, the tile and layout it is laid with, the tiles
    /// TileMgr laid over it and, once built, the Unity object holding their meshes.
    /// </summary>
    public class TileZone
    {
        /// <summary>
        /// Outline of the zone, in the same plane coordinates as the tiles.
        /// </summary>
        public List<Vector2> Points { get; set; }

        public TileData TileData { get; set; }

        public LayoutData LayoutData { get; set; }

        /// <summary>
        /// The laid tiles, clipped to the zone; empty until the structure is built.
        /// </summary>
        public List<Tile> Tiles { get; set; } = new List<Tile>();

        /// <summary>
        /// Parent object of the tile meshes; null until built.
        /// </summary>
        public GameObject U3DObject { get; set; }

        /// <summary>
        /// Deletes every tile with its Unity objects and the zone's own object.
        /// </summary>
        public void ClearTiles()
        {
            if (Tiles != null)
            {
                for (int i = 0; i < Tiles.Count; i++)
                {
                    Tiles[i].DeleteMe();
                }
                Tiles.Clear();
            }

            if (U3DObject != null)
            {
                GameObject.DestroyImmediate(U3DObject);
                U3DObject = null;
            }
        }

        /// <summary>
        /// Turns shadow casting of every tile mesh on or off; nothing happens before the zone is
        /// built.
        /// </summary>
        public void CastShadow(bool bCast)
        {
            if (U3DObject == null)
            {
                return;
            }

            MeshRenderer[] renders = U3DObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renders.Length; i++)
            {
                renders[i].shadowCastingMode = bCast ? ShadowCastingMode.On : ShadowCastingMode.Off;
            }
        }
    }
}
