/*
 * Holds one gap outline of a tile as a single vertex list kept in local and world form, where
 * world equals local shifted by the offset. The LocalVertexs setter, SetL2WOffset and
 * UpdateW2LVertexs each rederive one list from the other. Tile calls SetL2WOffset when it moves
 * and UpdateW2LVertexs after clipping. Build3D makes a Unity mesh from the local vertices, and
 * GetDrawData triangulates the world ones.
 */
using System.Collections.Generic;
using PritaDex.OM.GPCWrapper;
using UnityEngine;
using UnityEngine.Rendering;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// 空隙层
    /// </summary>
    public class TileGap
    {
        #region Is Not For External
        /// <summary>
        /// 用于绘制的MeshFilter
        /// </summary>
        private MeshFilter m_filter;

        /// <summary>
        /// 用于渲染的渲染器
        /// </summary>
        private MeshRenderer m_render;

        /// <summary>
        /// 多边形世界坐标数据  需要与LocalPoly同时改变
        /// </summary>
        private List<Vector2> m_WorldVertexs = new List<Vector2>();

        /// <summary>
        /// 多边形 本地坐标数据  需要与WorldVertexs同时改变
        /// </summary>
        private List<Vector2> m_LocalVertexs = new List<Vector2>();

        /// <summary>
        /// 世界坐标系下的三角化数据
        /// </summary>
        private Tristrip m_InnerTristrip;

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
        /// U3D模型
        /// </summary>
        /// <returns></returns>
        public GameObject U3DObject { get; set; }

        /// <summary>
        /// 偏移值
        /// UVSpace 坐标 + Offset得到 TileSpace 坐标
        /// </summary>
        private Vector2 m_L2WOffset = Vector2.one;

        #endregion

        #region For External 

        /// <summary>
        /// 本地数据，与世界数据同时应当改变
        /// 数据的坐标系为TileSpace
        /// </summary>
        public List<Vector2> LocalVertexs
        {
            get
            {
                return m_LocalVertexs;
            }
            // Setting rebuilds the world list with the current offset, which defaults to (1,1);
            // with offset (2,1) local (0,0) becomes world (2,1).
            set
            {
                m_LocalVertexs = value;
                m_WorldVertexs = CGMath.Vector2Translate(m_LocalVertexs, m_L2WOffset);
            }
        }
        
        public List<Vector2> WorldVertexs
        {
            // Returns a fresh copy, so a caller's edits never reach the stored list; changes go
            // through UpdateW2LVertexs.
            get
            {
                var t = new List<Vector2>();
                t.AddRange(m_WorldVertexs);
                return t;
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
        public Vector2[] UV
        {
            get { return m_UV; }
            set { m_UV = value; }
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
        /// 用于绘制的MeshRender
        /// </summary>
        public MeshRenderer Render
        {
            get { return m_render; }
            set { m_render = value; }
        }

        /// <summary>
        /// 删除自身;
        /// </summary>
        public void DeleteMe()
        {
            // Both lists become null afterwards, so Copy then skips the vertices and LocalVertexs
            // reads as null.
            if (U3DObject != null)
            {
                GameObject.DestroyImmediate(U3DObject);
            }

            m_WorldVertexs = null;
            m_LocalVertexs = null;
            U3DObject = null;
        }
        
        /// <summary>
        /// 克隆自身
        /// </summary>
        /// <returns></returns>
        public TileGap Copy()
        {
            // The offset is set before LocalVertexs so the copy's world list uses the same shift.
            // The vertex list is copied, but the UV array and material are shared.
            var gap = new TileGap();
            if (LocalVertexs != null)
            {
                gap.m_L2WOffset = m_L2WOffset;
                gap.LocalVertexs = new List<Vector2>(LocalVertexs);
            }

            gap.UV = UV;

            gap.Mat = Mat;
            gap.MatIdx = MatIdx;
            gap.m_L2WOffset = m_L2WOffset;
            return gap;
        }

        /// <summary>
        /// Build 3D Model
        /// </summary>
        /// <returns></returns>
        public GameObject Build3D(string meshName)
        {
            // BuildGapMesh receives the local vertices, so the mesh is in the gap's local frame.
            var mesh = TileFactory.BuildGapMesh(LocalVertexs);
            mesh.name = meshName;
            U3DObject = new GameObject();
            U3DObject.name = "TileGap";
            Filter = U3DObject.AddComponent<MeshFilter>();
            Render = U3DObject.AddComponent<MeshRenderer>();
            var collider = U3DObject.AddComponent<MeshCollider>();
            Filter.name = "TileGap";
            Render.shadowCastingMode = ShadowCastingMode.Off;
            // Placed at the origin so the parent Tile's transform positions it.
            U3DObject.transform.position = Vector3.zero;
            if (Mat != null)
            {
                Render.material = Mat;
            }

            // With no local vertices, the object is returned with no mesh assigned.
            if (LocalVertexs == null || LocalVertexs.Count == 0)
            {
                return U3DObject;
            }
            
            Filter.mesh = mesh;
            collider.sharedMesh = mesh;
            return U3DObject;
        }

        /// <summary>
        /// set local graph to  world  offset
        /// </summary>
        /// <param name="direcVector"></param>
        public void SetL2WOffset(Vector2 direcVector)
        {
            // Only the world list changes, and the local shape stays fixed; local (0,0) with
            // offset (2.5,1.5) gives world (2.5,1.5).
            m_L2WOffset = direcVector;
            m_WorldVertexs = CGMath.Vector2Translate(m_LocalVertexs,m_L2WOffset);
        }

        /// <summary>
        /// 根据世界坐标设置局部坐标顶点数据
        /// </summary>
        /// <param name="worldVertexs"></param>
        public void UpdateW2LVertexs(List<Vector2> worldVertexs)
        {
            // Null or empty input clears only the local list and leaves the stored world list as
            // it was.
            if (worldVertexs == null || worldVertexs.Count == 0)
            {
                m_LocalVertexs.Clear();
               return;
            }
            // Otherwise the input becomes the world list, and local is derived by subtracting the
            // offset: world (4,6) with offset (3,4) gives local (1,2).
            m_WorldVertexs.Clear();
            m_WorldVertexs.AddRange(worldVertexs);
            m_LocalVertexs = CGMath.Vector2Translate(worldVertexs,-m_L2WOffset);
        }
        
        /// <summary>
        /// 获取绘制数据
        /// 首次调用时计算并缓存绘制数据
        /// </summary>
        public Tristrip GetDrawData()
        {
            // The y axis is flipped before triangulating, and the outline is treated as one outer
            // contour with no holes.
            if (m_InnerTristrip == null && WorldVertexs != null)
            {
                var poly = new Polygon();
                var nVertexs = new Vector2[WorldVertexs.Count];
                for (var i = 0; i < WorldVertexs.Count; i++)
                {
                    nVertexs[i] = new Vector2(WorldVertexs[i].x, -WorldVertexs[i].y);
                }
                poly.AddContour(new VertexList(nVertexs), false);
                m_InnerTristrip = poly?.ToTristrip() ?? new Tristrip();
            }
            return m_InnerTristrip;
        }

        public void Rotate(float angle, Vector2 center)
        {
            // Rotating through the LocalVertexs setter also rebuilds the world list with the
            // current offset.
            LocalVertexs = CGMath.RotateVectors(LocalVertexs, center, angle);
        }
        #endregion
    }
}
