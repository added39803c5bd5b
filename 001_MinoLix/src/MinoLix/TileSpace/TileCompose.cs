/*
 * Holds one textured piece of a tile as a GPC polygon kept in two forms, local and world, where
 * world equals local shifted by L2WOffset. Each polygon setter rebuilds the other form, so callers
 * change one and can read either. SetOffset and Rotate both go through these setters, and Tile
 * calls SetOffset whenever the tile moves. Build3D turns the local polygon and UV into a Unity
 * mesh with renderer and collider. GetDrawData triangulates the world polygon with y flipped.
 */
using System.Collections.Generic;
using System.Linq;
using PritaDex.OM.GPCWrapper;
using UnityEngine;
using UnityEngine.Rendering;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// 子贴片类
    /// 坐标系：二维，向上为正，向右为正
    /// </summary>
    public class TileCompose
    { 
        #region Is Not For External

        /// <summary>
        /// 用于在Unity3D中绘制的网格渲染器
        /// </summary>
        private MeshFilter m_filter;

        /// <summary>
        /// 用于渲染的渲染器
        /// </summary>
        private MeshRenderer m_render;

        /// <summary>
        /// 世界坐标系下的三角化数据
        /// </summary>
        private Tristrip m_InnerTristrip;

        /// <summary>
        /// 多边形 本地坐标数据  需要与WorldPoly同时改变
        /// </summary>
        private Polygon m_localPoly;

        /// <summary>
        /// 多边形世界坐标数据  需要与LocalPoly同时改变
        /// </summary>
        private Polygon m_worldPoly;

        /// <summary>
        /// U3D模型
        /// </summary>
        /// <returns></returns>
        public GameObject U3DObject { get; set; }

        /// <summary>
        /// 贴图的UV数据
        /// </summary>
        private Vector2[][] m_TwoDUV;

        /// <summary>
        /// UV数据
        /// </summary>
        private Vector2[] m_UV;

        /// <summary>
        /// 材质索引
        /// </summary>
        private int m_matIdx;

        /// <summary>
        /// 材质
        /// </summary>
        private Material m_mat;

        /// <summary>
        /// 偏移值
        /// </summary>
        private Vector2 m_L2WOffset = Vector2.one;
        #endregion

        #region For External

        /// <summary>
        /// 本地数据，与世界数据同时应当改变
        /// 数据的坐标系为TileSpace
        /// </summary>
        public Polygon LocalPoly
        {
            // Never returns null: a missing polygon is replaced by a new empty one, which is kept.
            get
            {
                if (m_localPoly == null)
                {
                    m_localPoly = new Polygon();
                }
                
                return m_localPoly;
            }
            // Assigning also rebuilds the world polygon by shifting every contour by L2WOffset and
            // keeping each hole flag; with offset (3,4) a local vertex (1,2) becomes world (4,6).
            // The offset must therefore be set before the polygon.
            set
            {
                m_localPoly = value;
                #region Same with World

                // Null clears both forms together.
                if (m_localPoly == null)
                {
                    m_worldPoly = null;
                    return;
                }

                var temp = new List<Vector2>();
                var tempPoly = new Polygon();

                var n = m_localPoly.NofContours;

                for (var i = 0; i < n; i++)
                {
                    temp = m_localPoly.GetContour(i).ToList();
                    temp = CGMath.Vector2Translate(temp, L2WOffset);
                    tempPoly.AddContour(new VertexList(temp.ToArray()), m_localPoly.ContourIsHole[i]);
                }

                m_worldPoly = tempPoly;

                #endregion
            }
        }

        /// <summary>
        /// 世界数据，与局部数据同时应当改变
        /// 数据的坐标系为UVSpace
        /// </summary>
        public Polygon WorldPoly
        {
            get
            {
                // Unset world data falls back to a copy of the local polygon, which the LocalPoly
                // getter creates empty if needed.
                if (m_worldPoly == null)
                {
                    m_worldPoly = LocalPoly.Copy();
                }
                
                return m_worldPoly;
            }
            // Assigning rebuilds the local polygon by shifting back by L2WOffset, so world (4,6)
            // with offset (3,4) gives local (1,2). Tile.ClipInPolygon stores its clipped results
            // through this setter.
            set
            {
                m_worldPoly = value;

                #region Same With Local Poly

                if (m_worldPoly == null)
                {
                    m_localPoly = null;
                    return;
                }

                var temp = new List<Vector2>();
                var tempPoly = new Polygon();

                var n = m_worldPoly.NofContours;

                for (var i = 0; i < n; i++)
                {
                    temp = m_worldPoly.GetContour(i).ToList();
                    temp = CGMath.Vector2Translate(temp, -L2WOffset);
                    tempPoly.AddContour(new VertexList(temp.ToArray()), m_worldPoly.ContourIsHole[i]);
                }
                m_localPoly = tempPoly;

                #endregion
            }
        }

        /// <summary>
        /// 材质索引
        /// </summary>
        public int MatIdx
        {
            get { return m_matIdx; }
            set { m_matIdx = value; }
        }

        /// <summary>
        /// 材质
        /// </summary>
        public Material Mat
        {
            get { return m_mat; }
            set { m_mat = value; }
        }

        /// <summary>
        /// 贴图的UV数据，需要和WorldPoly一起改变
        /// 数据的坐标系为UVSpace
        /// </summary>
        public Vector2[][] TwoDUVs
        {
            get { return m_TwoDUV; }
            set { m_TwoDUV = value; }
        }
        /// <summary>
        /// 用于绘制的MeshRender
        /// </summary>
        public MeshRenderer Render
        {
            get { return m_render; }
            set { m_render = value; }
        }

        /// <summary>
        /// 用于绘制的MeshFilter
        /// </summary>
        public MeshFilter Filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        /// <summary>
        /// 偏移值
        /// UVSpace 坐标 + Offset得到 TileSpace 坐标
        /// </summary>
        public Vector2 L2WOffset
        {
            get
            {
                return m_L2WOffset;
            }
            // Defaults to (1,1). Changing it alone moves neither polygon; SetOffset updates both.
            set
            {
                m_L2WOffset = value;
            }
        }

        /// <summary>
        /// 用于生成网格的UV数据
        /// </summary>
        public Vector2[] UV
        {
            get { return m_UV; }
            set { m_UV = value; }
        }
        
        /// <summary>
        /// Copies share this object by reference.
        /// </summary>
        public ComposeData.SubComposeData RawData { get; set; }
        /// <summary>
        /// 删除自身
        /// </summary>
        public void DeleteMe()
        {
            // Only the Unity object is destroyed; the polygon data stays in place.
            if (U3DObject != null)
            {
                GameObject.DestroyImmediate(U3DObject);
            }

            U3DObject = null;
        }

        /// <summary>
        /// 克隆自身
        /// </summary>
        /// <returns></returns>
        public TileCompose Copy()
        {
            // The offset is copied before LocalPoly so the copy's world polygon is derived with
            // the same shift; material and RawData are shared by reference.
            var composedTile = new TileCompose();
            composedTile.Mat = Mat;
            composedTile.MatIdx = MatIdx;
            composedTile.L2WOffset = L2WOffset;
            composedTile.RawData = RawData;
            if (LocalPoly != null)
            {
                composedTile.LocalPoly = LocalPoly.Copy();
            }

            return composedTile;
        }

        /// <summary>
        /// Build 3D Model
        /// </summary>
        /// <returns></returns>
        public GameObject Build3D(string MeshName)
        {
            // The mesh is built from the local polygon and UV. The object sits at the origin so
            // that the parent Tile's transform places it.
            var mesh = TileFactory.BuildComposedMesh(LocalPoly, UV);
            mesh.name = MeshName;
            U3DObject = new GameObject();
            U3DObject.name = "TileCompose";
            Filter = U3DObject.AddComponent<MeshFilter>();
            Render = U3DObject.AddComponent<MeshRenderer>();
            // The collider shares the rendered mesh, so hits follow the drawn shape.
            var collider = U3DObject.AddComponent<MeshCollider>();
            Filter.name = "TileCompose";
            Render.shadowCastingMode = ShadowCastingMode.Off;
            U3DObject.transform.position = Vector3.zero;
            if (Mat != null)
            {
                Render.material = Mat;
            }

            Filter.mesh = mesh;
            collider.sharedMesh = mesh;
            return U3DObject;
        }

        /// <summary>
        /// set local cord to world cord offset
        /// </summary>
        /// <param name="direcVector"></param>
        public void SetOffset(Vector2 direcVector)
        {
            // Builds the world polygon as local plus the new offset and stores it through
            // WorldPoly. That setter then rederives the local polygon with the same offset.
            L2WOffset = direcVector;
            if (LocalPoly != null)
            {
                var final = new Polygon();
                for (var i = 0; i < LocalPoly.NofContours; i++)
                {
                    var innerCon = LocalPoly.GetContour(i);
                    for (var k = 0; k < innerCon.Length; k++)
                    {
                        innerCon[k] = innerCon[k] + L2WOffset;
                    }

                    final.AddContour(new VertexList(innerCon), LocalPoly.ContourIsHole[i]);
                }

                WorldPoly = final;
            }
        }

        /// <summary>
        /// Change to the painter coordinates from the 3D coordinates
        /// </summary>
        /// <param name="vIn"></param>
        /// <returns></returns>
        public static Vector2 ToMiddleCordinate(Vector2 vIn)
        {
            // Negates y: (2,3) becomes (2,-3).
            return new Vector2(vIn.x, -vIn.y);
        }

        /// <summary>
        /// Change to the 3D coordinates from the painter coordinates
        /// </summary>
        /// <param name="vIn"></param>
        /// <returns></returns>
        public static Vector3 ToWorldCordinate(Vector2 vIn)
        {
            // Puts the 2D y on the 3D z axis at height 0: (2,3) becomes (2,0,3).
            return new Vector3(vIn.x, 0, vIn.y);
        }

        /// <summary>
        /// 获取用于绘制的三角化数据
        /// 每次调用都重新计算三角化数据
        /// </summary>
        /// <returns></returns>
        public Tristrip GetDrawData()
        {
            // Flips y on every world contour, as ToMiddleCordinate does, keeping each hole flag,
            // and triangulates the result; the strip is also kept in m_InnerTristrip.
            if (WorldPoly != null)
            {
                var finalPoly = new Polygon();
                for (var i = 0; i < WorldPoly.NofContours; i++)
                {
                    var con = WorldPoly.GetContour(i);
                    for (var k = 0; k < con.Length; k++)
                    {
                        con[k] = new Vector2(con[k].x, -con[k].y);
                    }

                    finalPoly.AddContour(new VertexList(con), WorldPoly.ContourIsHole[i]);
                }

                m_InnerTristrip = finalPoly?.ToTristrip() ?? new Tristrip();
            }
            return m_InnerTristrip;
        }

        public void Rotate(float angle, Vector2 center)
        {
            // A piece with no local polygon or no contours is left as it is.
            if (m_localPoly == null)
            {
                return;
            }

            var nofContours = LocalPoly.NofContours;
            if (nofContours == 0)
            {
                return;
            }
            
            var newPoly = new Polygon();
            // Each contour is rotated about center by angle and keeps its hole flag.
            for (var i = 0; i < nofContours; i++)
            {
                var temp = new List<Vector2>();
                temp.AddRange(LocalPoly.GetContour(i));
                temp = CGMath.RotateVectors(temp, center, angle);
                newPoly.AddContour(new VertexList(temp.ToArray()), LocalPoly.ContourIsHole[i]);
            }

            // Assigning through LocalPoly rederives the world polygon with the current offset.
            LocalPoly = newPoly;
        }

        #endregion
    }
}
