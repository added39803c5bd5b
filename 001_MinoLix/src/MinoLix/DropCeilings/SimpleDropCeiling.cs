/*
 * Turns a 2D floor-plan outline and its CeilingData into CSG brushes for a suspended ceiling, held
 * by one BrushManager named uniquely per instance. UpdateBrush first gives every contour the same
 * winding. Each outer contour gets a body and an optional covered edge, plus, for a lamp strip, a
 * subtracted recess and thin indent plates; hole contours become subtractive brushes queued after
 * all others. Brushes start at the top of the current floor and share the material and UV
 * settings. OnPolygonCreate tags each generated face and reapplies the material ChangeMaterialPure
 * stored for that tag in Data.PolyMaterials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PritaDex.OM.GPCWrapper;
using Polygon = PritaDex.OM.GPCWrapper.Polygon;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using Sellelia.SabreCSG;
using UnityEngine;

namespace MinoLix.DropCeilings
{
    public class SimpleDropCeiling : BaseArea
    {
        /// <summary>
        /// Thinnest slab (3 mm) used for a brush: lamp recesses are skipped when the lamp height or
        /// width is below it, and indent plates are built this thick.
        /// </summary>
        const float s_BspMinThickness = 0.003f;
        /// <summary>
        /// Shared counter so each instance gets its own brush-manager name: SimpleCeilingBsp_0,
        /// SimpleCeilingBsp_1 and so on.
        /// </summary>
        static int s_bspNameIdx = 0;
        BrushManager m_brushMgr;
        readonly string m_bspName;

        const float s_lampStripThickness = 0.013f;    // 灯带的厚度13mm
        public float LampStripThickness { get { return s_lampStripThickness; } }
        public float BspMinThickness { get { return s_BspMinThickness; } }

        private CeilingData m_data = new CeilingData();
        public CeilingData Data
        {
            get { return m_data; }
            private set
            {
                m_data = value;
            }
        }
        /// <summary>
        /// Only stores the outline; nothing is built until UpdateBrush runs.
        /// </summary>
        public void InitData(Polygon poly)
        {
            m_InnerPoly = poly;
        }

        private Vector2 uvBase = Vector2.zero;
        public Vector2 UvBase
        {
            get
            {
                // Computed lazily and cached, so once non-zero it no longer follows later changes
                // to the outline or to UOffset and VOffset. The loop does not stop early, so the
                // last non-hole contour wins; e.g. a first point (2, 3) with UOffset 0.5 gives
                // (2.5, 3). A result of exactly zero is recomputed on every read.
                if (CGMath.IsZeroVector2(uvBase) && m_InnerPoly != null)
                {
                    for (int i = 0; i < m_InnerPoly.NofContours; ++i)
                    {
                        if (!m_InnerPoly.ContourIsHole[i])
                        {
                            Vector2[] result = m_InnerPoly.GetContour(i);
                            uvBase = result.Length > 0 ? result[0] : Vector2.zero;
                            uvBase = new Vector2(uvBase.x + UOffset, uvBase.y + VOffset);
                        }
                    }
                }
                return uvBase;
            }
        }
        private float m_angle;
        public float Angle
        {
            get { return m_angle; }
            set
            {
                m_angle = value;
                // Only values above 360 are wrapped, e.g. 450 becomes 90; 360 itself and negative
                // angles stay as given. The rotation about the up axis is rebuilt on every set and
                // turns the brush V direction in CreateFaceBrush.
                if (m_angle > 360)
                    m_angle = m_angle % 360;
                UvRotateQua = Quaternion.AngleAxis(Angle, UnityEngine.Vector3.up);
            }
        }
        Quaternion m_uvRotateQua = Quaternion.identity;
        public Quaternion UvRotateQua
        {
            get
            {
                return m_uvRotateQua;
            }
            set
            {
                m_uvRotateQua = value;
            }
        }

        List<BrushData> m_brushDatas = new List<BrushData>();

        EmMaterial m_material;
        public EmMaterial Material
        {
            get { return m_material; }
            set { m_material = value; }
        }
        float m_uScale = 1f;
        public float UScale
        {
            get
            {
                return m_uScale;
            }
            set
            {
                m_uScale = value;
            }
        }
        float m_vScale = 1f;
        public float VScale
        {
            get
            {
                return m_vScale;
            }
            set
            {
                m_vScale = value;
            }
        }
        List<Vector2> m_lampStripPoly;
        public List<Vector2> LampStripPoly
        {
            get
            {
                // Returns null whenever the data has no lamp strip, even if an earlier UpdateBrush
                // filled m_lampStripPoly.
                if (!Data.LampStripData.HasValue)
                    return null;
                return m_lampStripPoly;
            }
            private set
            {
                m_lampStripPoly = value;
            }
        } 

        float m_uOffset = 0;
        public float UOffset
        {
            get
            {
                return m_uOffset;
            }
            set
            {
                m_uOffset = value;
            }
        }
        float m_vOffset = 0;
        public float VOffset
        {
            get
            {
                return m_vOffset;
            }
            set
            {
                m_vOffset = value;
            }
        }

        public SimpleDropCeiling()
        {
            // The unique name is what CsgModelFactory.Get receives for this ceiling's brush
            // manager.
            m_bspName = $"SimpleCeilingBsp_{s_bspNameIdx++}";
            m_brushMgr = CsgModelFactory.Get(m_bspName);
            Material = DefaultProperty.DROPCEILING_MATERIAL;
        }

        public bool UpdateBrush()
        {
            try
            {
                // Without an outline from InitData there is nothing to build, so the call reports
                // failure.
                if (m_InnerPoly == null)
                    return false;
                m_brushDatas.Clear();
                // Works on a copy so the merges and winding reversals below are applied to it
                // rather than to m_InnerPoly.
                Polygon temp = m_InnerPoly.Copy();
                Floor currentFloor = House.Instance().GetCurrentFloor();
                // Start height plus floor height puts every brush at the top of the current floor.
                float fStartHeight = currentFloor.GetStartHeight() + currentFloor.GetHeight();
                List<BrushData> deleteBrushDatas = new List<BrushData>();
                AntiClockPolygon(temp);
                for (int i = 0; i < temp.NofContours; ++i)
                {
                    BrushData brushData = null;
                    List<List<Vector2>> floorConvexPolys = new List<List<Vector2>>();           // 用于组建灯带底部的分割的面积集合
                    List<List<Vector2>> returnList = null;
                    List<Vector2> polyInner = null;
                    polyInner = temp.Contour[i].ToPoints().ToList();
                    // Points within 0.0001 of a straight line are merged here, and each convex
                    // piece is merged again before it becomes a brush.
                    polyInner = CGMath.MergeCollinearPoints(polyInner, 0.0001f);

                    if (!temp.ContourIsHole[i])
                    {
                        // 有可能两倍厚度的点顺时针，但是整体的是逆时针
                        List<Vector2> bigPoly = null;
                        if (Data.EdgeData.HasValue)
                        {
                            CeilingEdgeData edgeData = Data.EdgeData.Value;
                            // The covered edge is the ring between the outline and a copy offset
                            // by -edgeData.Width. It is cut into quadrangles, each a
                            // full-thickness additive brush flagged SC_CoveredEdge.
                            bigPoly = CGMath.PolygonExtension(polyInner, -edgeData.Width, 0.0001f);
                            floorConvexPolys = CGMath.SplitRingStripToQuadrangle(polyInner, bigPoly);

                            for (int j = 0; j < floorConvexPolys.Count; ++j)
                            {   // 创建带Bsp向上走的块
                                floorConvexPolys[j] = CGMath.MergeCollinearPoints(floorConvexPolys[j], 0.0001f);
                                brushData = CreateFaceBrush(floorConvexPolys[j], BrushFlag.SC_CoveredEdge, true, fStartHeight, Data.Thickness, string.Format("{0}_Add_{1}_{2}", m_strName, i, j));
                                m_brushDatas.Add(brushData);
                            }
                        }
                        // 将大区域分割为凸集合
                        if (bigPoly!=null)
                            CGMath.Polygon2Convex(bigPoly, ref floorConvexPolys);
                        else
                            CGMath.Polygon2Convex(polyInner, ref floorConvexPolys);
                        // Body brushes fill the offset outline when there is an edge, or the whole
                        // outline otherwise. They are split into convex pieces because each CSG
                        // brush must be convex.
                        for (int j = 0; j < floorConvexPolys.Count; ++j)
                        {   // 创建带Bsp向上走的块
                            floorConvexPolys[j] = CGMath.MergeCollinearPoints(floorConvexPolys[j], 0.0001f);
                            brushData = CreateFaceBrush(floorConvexPolys[j], BrushFlag.SC_Body, true, fStartHeight, Data.Thickness, string.Format("{0}_Add_{1}_{2}", m_strName, i, j));
                            m_brushDatas.Add(brushData);
                        }

                        if (Data.LampStripData.HasValue)    // 创建灯带的操作
                        {
                            CeilingLampStripData lampData = Data.LampStripData.Value;
                            // Three offsets of the outline set the recess: indentPoly at -Width,
                            // lampPoly at -(Width - LampWidth) and lampStripPoly at -Width + 13
                            // mm. With Width 0.2 and LampWidth 0.16 they sit at -0.2, -0.04 and
                            // -0.187.
                            List<Vector2> indentPoly = CGMath.PolygonExtension(polyInner, -lampData.Width, 0.0001f);
                            List<Vector2> lampPoly = CGMath.PolygonExtension(polyInner, -(lampData.Width - lampData.LampWidth), 0.0001f);
                            List<Vector2> lampStripPoly = CGMath.PolygonExtension(polyInner, -lampData.Width + LampStripThickness, 0.0001f);
                            indentPoly = CGMath.MergeCollinearPoints(indentPoly, 0.0001f);
                            lampPoly = CGMath.MergeCollinearPoints(lampPoly, 0.0001f);
                            lampStripPoly = CGMath.MergeCollinearPoints(lampStripPoly, 0.0001f);

                            CGMath.Polygon2Convex(indentPoly, ref floorConvexPolys);
                            // 3d40 顶端吸顶灯带面油漆会被吃掉：
                            // 1.统一灯带和吸顶灯带的bsp负向底面都是开口状态
                            // 2.上层的负向bsp向上延伸一个极薄的量
                            for (int j = 0; j < floorConvexPolys.Count; ++j)
                            {
                                floorConvexPolys[j] = CGMath.MergeCollinearPoints(floorConvexPolys[j], 0.0001f);
                                // These subtractive brushes span the full thickness inside
                                // indentPoly; CreateFaceBrush lifts subtractive faces and
                                // lengthens them beyond the nominal thickness.
                                brushData = CreateFaceBrush(floorConvexPolys[j], BrushFlag.SC_Delete, false, fStartHeight, Data.Thickness, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                                m_brushDatas.Add(brushData);
                            }
                            // Both lamp dimensions must reach 3 mm; otherwise only the full-depth
                            // cut and the indent plates are built, and m_lampStripPoly keeps its
                            // previous value.
                            if (lampData.LampHeight >= s_BspMinThickness && lampData.LampWidth >= s_BspMinThickness)
                            {
                                CGMath.Polygon2Convex(lampPoly, ref floorConvexPolys);
                                for (int j = 0; j < floorConvexPolys.Count; ++j)
                                {
                                    floorConvexPolys[j] = CGMath.MergeCollinearPoints(floorConvexPolys[j], 0.0001f);
                                    // The lamp-side cut inside lampPoly is Thickness - LampHeight
                                    // deep, e.g. 0.2 - 0.08 = 0.12 m.
                                    brushData = CreateFaceBrush(floorConvexPolys[j], BrushFlag.SC_LampSide, false, fStartHeight, Data.Thickness - lampData.LampHeight, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                                    m_brushDatas.Add(brushData);
                                }
                                // The ring between lampPoly and lampStripPoly goes into returnList
                                // so floorConvexPolys keeps lampPoly's convex pieces for the
                                // indent plates. Each ring quad is cut Thickness minus 13 mm deep
                                // and flagged SC_Lamp.
                                returnList = CGMath.SplitRingStripToQuadrangle(lampPoly, lampStripPoly);
                                for (int j = 0; j < returnList.Count; ++j)
                                {
                                    returnList[j] = CGMath.MergeCollinearPoints(returnList[j], 0.0001f);
                                    brushData = CreateFaceBrush(returnList[j], BrushFlag.SC_Lamp, false, fStartHeight, Data.Thickness - LampStripThickness, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                                    m_brushDatas.Add(brushData);
                                }
                                // A fresh copy is stored, so LampStripPoly exposes the strip
                                // outline of the last contour that built one.
                                m_lampStripPoly = new List<Vector2>();
                                m_lampStripPoly.AddRange(lampStripPoly);
                            }

                            // The 3 mm additive indent plates cover whatever floorConvexPolys
                            // holds from the last Polygon2Convex call: lampPoly's pieces when the
                            // lamp block ran, otherwise indentPoly's.
                            if (floorConvexPolys != null && floorConvexPolys.Count > 0)
                            {
                                for (int j = 0; j < floorConvexPolys.Count; ++j)
                                {
                                    floorConvexPolys[j] = CGMath.MergeCollinearPoints(floorConvexPolys[j], 0.0001f);
                                    brushData = CreateFaceBrush(floorConvexPolys[j], BrushFlag.SC_Indent, true, fStartHeight, s_BspMinThickness, string.Format("{0}_Add_{1}_{2}", m_strName, i, j));
                                    m_brushDatas.Add(brushData);
                                }
                            }
                        }
                    }
                    else
                    {   // 处理内部的掏空块
                        // Hole contours are cut through the full thickness, but their brushes are
                        // held back in deleteBrushDatas.
                        CGMath.Polygon2Convex(polyInner, ref floorConvexPolys);
                        for (int j = 0; j < floorConvexPolys.Count; ++j)
                        {
                            floorConvexPolys[j] = CGMath.MergeCollinearPoints(floorConvexPolys[j], 0.0001f);
                            brushData = CreateFaceBrush(floorConvexPolys[j], BrushFlag.SC_Delete, false, fStartHeight, Data.Thickness, string.Format("{0}_Delete_{1}_{2}", m_strName, i, j));
                            deleteBrushDatas.Add(brushData);
                        }
                    }
                }

                // Appending the holes here places every hole cut after all additive brushes of
                // every contour, in the order the manager receives them.
                m_brushDatas.AddRange(deleteBrushDatas);
            
                for (int i = 0; i < m_brushDatas.Count; ++i)
                {
                    m_brushMgr.AddBrush(m_brushDatas[i]);
                }

                // Brushes reach the manager only after the whole list is built, and the rebuild
                // runs once for all of them.
                m_brushMgr.UpdateBrushes(true);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("SimpleDropceiling Update brush...Exception : " + e.ToString());
                // Any failure while building logs the exception, destroys the manager's object and
                // reports false.
                m_brushMgr.DestroyObject(false);
                return false;
            }

        }
        public void Destroy()
        {
            m_brushMgr.DestroyObject(true);
        }

        protected override void ChangeMaterialPure(EmMaterial mat, object data)
        {
            // An empty material is rejected with a warning and nothing changes.
            if (mat.IsEmpty())
            {
                Debug.LogWarning("[SimpleDropCeiling] change material failed");
                return;
            }
            PolygonFlag polyFlag;
            // The target face group comes from a FlagPolygon's flag or from a boxed PolygonFlag;
            // any other data is rejected.
            FlagPolygon fPoly = data as FlagPolygon;
            if (fPoly != null)
            {
                polyFlag = fPoly.PolyFlag;
            }
            else if (data is PolygonFlag)
            {
                polyFlag = (PolygonFlag)data;
            }
            else
            {
                Debug.LogWarning("[SimpleDropCeiling] try to change dropceiling failed! data isn't FlagPolygon or PolygonFlag.");
                return;
            }
            // Material also becomes the base material for brushes built later. The
            // flag-to-material entry lets OnPolygonCreate restore this choice after a rebuild.
            Material = mat;
            m_brushMgr.ChangeMaterial(this, polyFlag, mat);
            Data.PolyMaterials[polyFlag] = mat;

            House.Instance().MarkDirty();
        }

        public BrushManager GetBrushManager()
        {
            return m_brushMgr;
        }

        void AntiClockPolygon(Polygon polygon)
        {
            for (int i = 0; i < polygon.NofContours; ++i)
            {
                // Each contour is merged at 0.001, then reversed if IsPolygonInClockOrder rejects
                // it, so every contour, holes included, ends up in the order that check accepts.
                polygon.Contour[i].Merge(0.001f);
                List<Vector2> cont = polygon.GetContour(i).ToList();
                if (!CGMath.IsPolygonInClockOrder(cont))
                    polygon.Contour[i].Reverse();
            }
        }

        BrushData CreateFaceBrush(List<Vector2> convexPoly, BrushFlag eFlag, bool bAdd, float fStartHeight, float fThickness, string name)
        {
            // Subtractive brushes get a lift h = MIN_BRUSH_HEIGHT: the face sits h above
            // fStartHeight and its thickness becomes -(fThickness + 2h). For a thickness of 0.2,
            // an additive brush gets -0.2 and a subtractive one -(0.2 + 2h).
            float fShowHeight = bAdd ? 0 : DefaultProperty.MIN_BRUSH_HEIGHT;
            Vector3[] polyVer = new Vector3[convexPoly.Count];
            for (int j = 0; j < convexPoly.Count; ++j)
            {
                polyVer[j] = CGMath.Vector2ToVector3(convexPoly[j], fStartHeight + fShowHeight);
            }

            // Each brush takes the current material, UV scale, base point and rotated V axis, and
            // reports every generated face to OnPolygonCreate.
            BrushData brushData = new BrushData()
            {
                m_objOwner = this,
                m_eFlag = eFlag,
                m_eCsgMode = bAdd ? CSGMode.Add : CSGMode.Subtract,
                m_FacePoints = polyVer.ToList<Vector3>(),
                m_fThickness = -fThickness - 2 * fShowHeight,
                name = name,
                m_Material = m_material,
                m_cbOnCreate = OnPolygonCreate,
                m_bUseUV = true,
                m_vV = UvRotateQua * Vector3.forward,
                m_vBase = CGMath.Vector2ToVector3(UvBase, 0),
                m_bSetSideUV = false,
                m_uvScale = new Vector2(UScale, VScale)
            };
            return brushData;
        }

        void AttachDecorate(List<Vector2> poly, float height, string assetPath)
        {
            if (poly == null)
                return;
            // Walks every edge, including the closing edge from the last point back to the first,
            // and spawns one piece per edge; each edge starts where the previous one ended.
            Vector3 start = CGMath.Vector2ToVector3(poly[0], height);
            Vector3 end;
            Vector2 forward;
            for (int i = 0; i < poly.Count; ++i)
            {
                if (poly.Count != i + 1)
                {
                    end = CGMath.Vector2ToVector3(poly[i + 1], height);
                    forward = CGMath.VectorNormal(poly[i] - poly[i + 1]);
                }
                else
                {
                    end = CGMath.Vector2ToVector3(poly[0], height);
                    forward = CGMath.VectorNormal(poly[i] - poly[0]);
                }
                AttachDecorate(start, end, forward, assetPath);
                start = end;
            }
        }

        void AttachDecorate(Vector3 start, Vector3 end, Vector2 forward, string assetPath)
        {
            // The piece is centred on the segment midpoint, lifted by half of the 0.12 height,
            // stretched along x to the segment length and turned against the edge normal; e.g. a 2
            // m edge gives an x scale of 2.
            Vector3 scale = new Vector3(1, 0.12f, 0.018f);
            Vector3 pos = (start + end) * 0.5f;
            pos = new Vector3(pos.x, pos.y + scale.y * 0.5f, pos.z);
            float fDistance = Vector3.Distance(start, end);
            Vector3 decorateScale = new Vector3(fDistance, 1f, 1f);

            SkirtingLine decorate = Object3D.Spawn<SkirtingLine>(null, assetPath, scale, pos, Quaternion.identity, decorateScale, null, PlaceType.Unmovable);
            if (decorate != null)
                decorate.GetTransform().forward = CGMath.Vector2ToVector3(-forward);
        }

        LogicObject OnPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            // Upward-facing faces are tagged SC_OutCeiling and left out of the final mesh, and no
            // owner is returned.
            if (CGMath.IsZeroVector(polygon.GetNormal() - Vector3.up))
            {
                polygon.PolyFlag = PolygonFlag.SC_OutCeiling;
                polygon.Polygon.ExcludeFromFinal = true;
                return null;
            }
            PolygonFlag polyFlag = PolygonFlag.SC_None;
            // Body and covered-edge brushes tag vertical faces (dot with up within 0.01) as
            // SC_CeilingSide and downward faces as SC_Ceiling or SC_CoveredEdge. Indent brushes
            // tag only downward faces and lamp-side brushes only vertical ones; every other face
            // stays SC_None.
            switch (inst.m_eFlag)
            {
                case BrushFlag.SC_Body:
                    if (CGMath.IsZeroFloat(Vector3.Dot(polygon.GetNormal(), Vector3.up), 0.01f))
                    {
                        polyFlag = PolygonFlag.SC_CeilingSide;
                    }
                    else if (CGMath.IsZeroVector(polygon.GetNormal() - Vector3.down))
                        polyFlag = PolygonFlag.SC_Ceiling;
                    break;
                case BrushFlag.SC_CoveredEdge:
                    if (CGMath.IsZeroFloat(Vector3.Dot(polygon.GetNormal(), Vector3.up), 0.01f))
                    {
                        polyFlag = PolygonFlag.SC_CeilingSide;
                    }
                    else if (CGMath.IsZeroVector(polygon.GetNormal() - Vector3.down))
                        polyFlag = PolygonFlag.SC_CoveredEdge;
                    break;
                case BrushFlag.SC_Indent:
                    if (CGMath.IsZeroVector(polygon.GetNormal() - Vector3.down))
                        polyFlag = PolygonFlag.SC_Indent;
                    break;
                case BrushFlag.SC_LampSide:
                    if (CGMath.IsZeroFloat(Vector3.Dot(polygon.GetNormal(), Vector3.up), 0.01f))
                    {
                        polyFlag = PolygonFlag.SC_LampSide;
                    }
                    break;
                default:
                    break;
            }
            // Reapplying the stored per-flag material here keeps choices made through
            // ChangeMaterialPure across UpdateBrush rebuilds.
            if (Data.PolyMaterials.ContainsKey(polyFlag))
            {
                polygon.SetMaterial(Data.PolyMaterials[polyFlag]);
            }

            polygon.PolyFlag = polyFlag;
            return this;
        }
    }
}
