using System.Collections.Generic;
using PritaDex.OM.GPCWrapper;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Lays out the preview of one tile in a square panel: each piece of the tile, scaled so the
    /// tile's longer side spans the panel width, with its top-left corner at the panel's top-left.
    /// The draw data is in screen units with y flipped, as the editors' 2D drawing takes it.
    /// </summary>
    public class TilePreviewOpe : Sington<TilePreviewOpe>
    {
        private DrawData[] m_arrDrawDatas;

        /// <summary>
        /// Lays out the preview of tileData at vLeftTop (screen units, y down) in a panel fWidth
        /// wide.
        /// </summary>
        public void InitData(TileData tileData, Vector2 vLeftTop, float fWidth)
        {
            Layout(tileData, vLeftTop, fWidth, tileData.YScale);
        }

        /// <summary>
        /// As InitData for a border tile, whose preview is fInitWidth high (the tile's own YScale
        /// when fInitWidth is not positive).
        /// </summary>
        public void InitWavelineData(TileData tileData, Vector2 vLeftTop, float fWidth, float fInitWidth)
        {
            Layout(tileData, vLeftTop, fWidth, fInitWidth > 0 ? fInitWidth : tileData.YScale);
        }

        /// <summary>
        /// The draw data of the last layout; null before the first.
        /// </summary>
        public DrawData[] GetDrawDatas()
        {
            return m_arrDrawDatas;
        }

        private void Layout(TileData tileData, Vector2 vLeftTop, float fWidth, float fTileHeight)
        {
            List<DrawData> datas = new List<DrawData>();
            float fTileWidth = tileData.XScale;
            float fScale = fWidth / Mathf.Max(fTileWidth, fTileHeight);
            if (tileData.ComposeData != null && fScale > 0 && !float.IsInfinity(fScale))
            {
                float fPixelW = fTileWidth * fScale;
                float fPixelH = fTileHeight * fScale;
                for (int i = 0; i < tileData.ComposeData.SubDatas.Count; i++)
                {
                    ComposeData.SubComposeData sub = tileData.ComposeData.SubDatas[i];
                    if (sub.Vertices == null || sub.Vertices.Length < 3)
                    {
                        continue;
                    }

                    // A unit point (u, v) is drawn at (left + u * w, top + (1 - v) * h); the
                    // strips hold it with y negated.
                    Vector2[] points = new Vector2[sub.Vertices.Length];
                    for (int k = 0; k < points.Length; k++)
                    {
                        points[k] = new Vector2(vLeftTop.x + sub.Vertices[k].x * fPixelW, -(vLeftTop.y + (1 - sub.Vertices[k].y) * fPixelH));
                    }
                    Polygon poly = new Polygon();
                    poly.AddContour(new VertexList(points), false);
                    Tristrip tristrip = poly.ToTristrip();

                    Vector2[] uvs = new Vector2[0];
                    if (tristrip.NofStrips > 0)
                    {
                        Vector2[] strip = tristrip.Strip[0].ToPoints();
                        uvs = new Vector2[strip.Length];
                        for (int k = 0; k < strip.Length; k++)
                        {
                            uvs[k] = new Vector2((strip[k].x - vLeftTop.x) / fPixelW, 1 - (-strip[k].y - vLeftTop.y) / fPixelH);
                        }
                    }
                    datas.Add(new DrawData { MatIdx = sub.MatIdx, Tristrip = tristrip, UVs = uvs });
                }
            }
            m_arrDrawDatas = datas.ToArray();
        }
    }
}
