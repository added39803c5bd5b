/*
 * Lays out wall faces and openings as flat rectangles, and manages editable distance annotations
 * for a selected wall-face area or waistline. WallFaceBlockData and WallFaceHoleData place a
 * segment in a local frame: x is the distance along the wall, and height is subtracted from y, so
 * shapes extend into negative y. The singleton distance manager needs Init (the wall-face data and
 * the meter-to-screen converter), then SetOperationLayer (the selected object and its layer), then
 * ResetDescribe. ResetDescribe creates one self annotation per layer segment and, where one
 * exists, an "other" annotation from that segment to the nearest parallel obstacle. Committed
 * edits move layer vertices and defer WallFaceOperation.EndDrag by one frame through a coroutine.
 */
using MinoLix.Game;
using PritaDex.OM.GPCWrapper;
using MinoLix.OM;
using MinoLix.UIMgr;
using MinoLix.DescribeMgr;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MinoLix.Game.HouseManager;

namespace MinoLix.WallFace
{
    // 核心数据；
    public class WallFaceBlockData
    {
        public FaceInfo         FaceInfo;
        /// <summary>
        /// Stays null until InitPolygon builds it. Once built, later InitPolygon calls leave it
        /// unchanged.
        /// </summary>
        public Polygon          Polygon;
        public Segment2D        Seg2D;
        public float            Height;

        /// <summary>
        /// Cached UV base. A value within 0.0001 of zero counts as not yet computed, so UvBase
        /// recomputes it on every access while it stays near zero.
        /// </summary>
        private Vector2         m_vUVBase;

        // 初始化
        public WallFaceBlockData(Segment2D seg,FaceInfo info,float fHeight)
        {
            Seg2D = seg;
            FaceInfo = info;
            Height = fHeight;
        }

        // uv 基准点
        public Vector2 UvBase
        {
            get{
                // Before InitPolygon this returns zero, because Polygon is null and nothing is
                // cached.
                if( CGMath.IsZeroVector2( m_vUVBase , 0.0001f ) && Polygon != null )
                {
                    var points = Polygon.GetContourNotHole();
                    // An empty contour stores zero, which leaves the cache in the "not computed"
                    // state so the next access tries again.
                    m_vUVBase = points.Length > 0 ? points[0] : Vector2.zero;
                }
                return m_vUVBase;
            }
        }

        // 初始化贴面
        public void InitPolygon( Vector2 vOrigin )
        {
            // The rectangle is built once. A later call with a different origin has no effect.
            if (Polygon == null)
            {
                // 此时参考点与划线点距离必须小于 directity 距离 ；因为当 墙的 directity 很小的时候， 图形会出现空块；
                float fStartDistance = Vector2.Distance(vOrigin, Seg2D.m_vStart);
                float fEndDistance = Vector2.Distance(vOrigin, Seg2D.m_vEnd) ;

                // The rectangle starts at the smaller of the straight-line distances from the
                // origin to the two endpoints. For example, with origin (0,0) and a segment from
                // (3,0) to (1,0), the distances are 3 and 1, so fStartX is 1 and the rectangle
                // runs from x=1 to x=3. If the origin lies off the segment's line, this distance
                // is not a pure along-wall offset.
                float fStartX = fStartDistance < fEndDistance ? fStartDistance : fEndDistance;
                
                Vector2 p0 = new Vector2( fStartX , 0 );
                Vector2 p3 = new Vector2( fStartX + Seg2D.GetLength() , 0 );

                // Height is subtracted, so the rectangle spans y from 0 to -Height. The order p0,
                // p1, p2, p3 walks around its boundary.
                Vector2 p1 = new Vector2(p0.x, p0.y - Height);
                Vector2 p2 = new Vector2(p3.x, p3.y - Height);

                Vector2[] vs = { p0 , p1 , p2 , p3 } ;
                
                Polygon = new Polygon();
                Polygon.AddContour(new VertexList(vs), false);
            }
        }

        // 面积
        public float GetAcreage()
        {
            // The area is the segment length times Height and does not depend on Polygon, so it is
            // valid before InitPolygon. Example: 4 × 2.8 gives 11.2.
            return Height * Seg2D.GetLength();
        }
    }

    // 核心数据；
    public class WallFaceHoleData
    {
        public Polygon          Polygon;
        /// <summary>
        /// Holes flagged this way are skipped by the distance manager when it collects hole edges
        /// as annotation targets.
        /// </summary>
        public bool             IsSkirtingLine;
        

        /// <summary>
        /// InitPolygon overwrites these endpoints with their projections onto the base line.
        /// GetAcreage therefore uses the projected length after that call and the original length
        /// before it.
        /// </summary>
        private Segment2D       Seg2D;
        private float           Height;
        private float           StartHeight;

        // 初始化
        public WallFaceHoleData( Segment2D seg , float fStartHeight , float height )
        {
            Seg2D = seg;
            Height = height;
            StartHeight = fStartHeight;
        }

        // 空洞的最低点只能和地面相等
        public void InitPolygon( Segment2D baseSeg )
        {
            // The rectangle is built once, like the block polygon. Projection and layout happen
            // only on the first call.
            if (Polygon == null)
            {
                // 门窗空洞的 Y 坐标 始终为 0 ；
                Vector2 vOrigin = baseSeg.m_vStart ;

                // Both hole endpoints are projected onto the line through baseSeg's start along
                // its direction. This way the distances below measure position along the wall
                // only.
                Seg2D.m_vStart = CGMath.ProjectPointToLine( vOrigin ,  baseSeg.Direction() , Seg2D.m_vStart ) ;
                Seg2D.m_vEnd = CGMath.ProjectPointToLine( vOrigin , baseSeg.Direction() , Seg2D.m_vEnd ) ;

                float fStartDistance = Vector2.Distance(vOrigin, Seg2D.m_vStart);
                float fEndDistance = Vector2.Distance(vOrigin, Seg2D.m_vEnd) ;

                float fStartX = fStartDistance < fEndDistance ? fStartDistance : fEndDistance;
                
                // The hole rectangle spans y from -StartHeight to -(StartHeight + Height).
                // Example: StartHeight 0.9 and Height 1.2 give y from -0.9 to -2.1, with x
                // starting at the nearer projected endpoint.
                Vector2 p0 = new Vector2( fStartX , -StartHeight );
                Vector2 p3 = new Vector2( fStartX + Seg2D.GetLength() ,-StartHeight );

                Vector2 p1 = new Vector2(p0.x, p0.y - Height);
                Vector2 p2 = new Vector2(p3.x, p3.y - Height);
                
                Vector2[] vs = { p0 , p1 , p2 , p3 } ;
                
                Polygon = new Polygon();
                Polygon.AddContour(new VertexList(vs), false);
            }
        }

        // 获得 外圈 点
        public List<Vector2> GetOuterPoints()
        {
            // Requires InitPolygon to have run first, since Polygon is null until then.
            return Polygon.GetContourNotHole().ToList();
        }
        
        // 面积
        public float GetAcreage()
        {
            return Height * Seg2D.GetLength();
        }
    }

    // 标注管理器；
    public class WallFaceDistanceManager : Sington<WallFaceDistanceManager>
    {
        #region data
        /// <summary>
        /// Gray color shared by every annotation this manager creates.
        /// </summary>
        private UnityEngine.Color32                             caliberRule = new Color32( 179 , 179 , 179 , 255 )   ;

        private MinoLix.Draw2D.DelMeterToScreen                  m_delMeterToScreen;

        /// <summary>
        /// Source of the outer contour, holes, wall height and the area group holding other areas
        /// and waistlines.
        /// </summary>
        private WallFaceData                                    m_WallFaceData;  // 数据来源；

        // -- 当前选中： 用于编辑
        private WallFaceArea                                    m_SelectedArea;
        private WallFaceWaistLine                               m_SelectedWaistLine;

        private MinoLix.OM.OperationLayer                        m_SelectedObjLayer;

        /// <summary>
        /// Index-aligned with the layer's segment list, because ResetDescribe adds one entry per
        /// segment in order. BeginEdit and BeginEditWaistlineWidthSeg index into it by layer
        /// position.
        /// </summary>
        private List<SegmentDescribe>                           m_lstSelfSegDes = new List<SegmentDescribe>(); // 自己的 偏移距离标注；
        private List<SegmentDescribe>                           m_lstOtherSegDes = new List<SegmentDescribe>(); // 其它的；

        /// <summary>
        /// Set by BeginEdit: the selected segment and its neighbors before and after it in the
        /// layer's closed loop.
        /// </summary>
        private MinoLix.OM.Segment                               m_SelectedSeg;
        private MinoLix.OM.Segment                               m_LastSeg;
        private MinoLix.OM.Segment                               m_NextSeg;

        private SegmentDescribe                                 m_LastDes;
        private SegmentDescribe                                 m_NextDes;

        /// <summary>
        /// Lazily filled caches of outer and hole edges. Only Init clears them, so they persist
        /// across ResetDescribe calls.
        /// </summary>
        private List<Segment2D> m_WallFaceOuterSegs = new List<Segment2D>();

        private List<Segment2D> m_WallFaceHoleSegs = new List<Segment2D>();

        /// <summary>
        /// Annotation targets, rebuilt by InitDetectedSegs on every ResetDescribe.
        /// </summary>
        private List<Segment2D> m_DetectedSegs = new List<Segment2D>();
        #endregion
        public void Init(WallFaceData wallFaceData,MinoLix.Draw2D.DelMeterToScreen delMeterToScreen)
        {
            m_WallFaceData = wallFaceData;
            m_delMeterToScreen = delMeterToScreen;

            // A new wall face must rebuild the outer and hole caches, so they are emptied here.
            m_WallFaceOuterSegs.Clear();
            m_WallFaceHoleSegs.Clear();
        }

        public void SetOperationLayer( WallFaceArea area , MinoLix.OM.OperationLayer opeLayer )
        {
            m_SelectedArea = area ;
            m_SelectedObjLayer = opeLayer ;
        }

        // 踢脚线情形
        public void SetOperationLayer(WallFaceWaistLine waistline, MinoLix.OM.OperationLayer opeLayer)
        {
            m_SelectedWaistLine = waistline;
            m_SelectedObjLayer = opeLayer;
        }

        // 生成标注
        public void ResetDescribe()
        {
            // Existing annotations are destroyed first, so repeated calls do not pile up
            // descriptors.
            ClearSegDescribes();
            if (m_SelectedObjLayer != null)
            {
                InitDetectedSegs();
                // 自身所有线， "自身标注"；
                List < MinoLix.OM.Segment> lstSeg = m_SelectedObjLayer.GetLayerSegmentList();
                for (int i = 0; i < lstSeg.Count; i++)
                {
                    MinoLix.OM.Segment seg = lstSeg[i];
                    // 自身标注；
                    AddSelfDescribe(seg);
                    // Any layer segment whose length is within 0.01 of the waistline width is
                    // treated as a width edge and gets the width editor instead of an other
                    // annotation. More than one segment can match.
                    if (m_SelectedWaistLine != null && CGMath.IsZeroFloat(( seg.Length - m_SelectedWaistLine.GetWidth() ) , 0.01f)) // 编辑踢脚线线宽的情形
                    {
                        BeginEditWaistlineWidthSeg(seg);
                    }
                    else
                    {
                        // 非编辑踢脚线线宽的情形
                        // 查找符合要求的线段
                        MinoLix.OM.Segment otherSeg = GetOtherSegByLine(seg);
                        if (otherSeg != null)
                        {
                            // 在合适的线段上生成 "其它标注"；
                            SegmentDescribe otherSegDes = AddOtherDescribe(otherSeg);
                            // Wires the edit callback. The other segment's current length is the
                            // reference that OnSetOtherSegLength compares against.
                            OnEndEditDelegate(otherSegDes, otherSeg.Length, seg);
                        }
                    }
                }
            }
        }

        #region OnEdit 编辑相关
        private void OnEndEditDelegate(SegmentDescribe segDes , float fOtherSegLength , MinoLix.OM.Segment selfline)
        {
            // If the edited text is rejected, the annotation redraws its text from the unchanged
            // geometry.
            segDes.BeginEdit(delegate (string strValue)
            {
                if (!OnSetOtherSegLength(strValue, fOtherSegLength, selfline))
                {
                    segDes.OnRefreshText();
                }
            });
        }

        // 移动修改了某一条 “平行线段” 结束的时候调用；
        // strValue:编辑结束时标注显示的值；
        // fOtherSegLength:“平行线段”的长度；
        // selfline:自身被选择的线段；
        private bool OnSetOtherSegLength(string strValue, float fOtherSegLength, MinoLix.OM.Segment selfline)
        {
            float fValue = 0f;
            // The input is in display units, UNIT_RATIO per meter. It is accepted only from 0 up
            // to, but not including, 10 meters' worth, and is then converted to meters.
            if (float.TryParse(strValue.ToString(), out fValue) && fValue < 10f * DefaultProperty.UNIT_RATIO && fValue >= 0f )
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                // An unchanged value returns true without moving anything or scheduling EndDrag.
                if (CGMath.IsZeroFloat(fValue - fOtherSegLength, 0.001f)) // 防呆
                {
                    return true;
                }

                // GetOtherSegByLine only picks targets lying along -normal from the line, so this
                // offset moves the line toward the target. Example: old distance 1.0 and new 0.6
                // give an offset of -normal × 0.4, and the gap shrinks by 0.4.
                Vector2 vOffset = -selfline.GetNormal() * (fOtherSegLength - fValue);
                if (m_SelectedWaistLine != null) // 移动踢脚线墙面
                {
                    // For a waistline, each layer segment's start vertex is shifted by the same
                    // offset, moving the shape as a whole rather than a single edge.
                    List<MinoLix.OM.Segment> lstSeg = m_SelectedObjLayer.GetLayerSegmentList();
                    for (int i = 0; i < lstSeg.Count; i++)
                    {
                        Vector2 start = lstSeg[i].GetStart().GetVector() + vOffset;
                        lstSeg[i].GetStart().SetVector(start);
                    }
                }
                else // 移动墙面
                {
                    // For an area, only the selected line's two endpoints are moved.
                    Vector2 vStart = selfline.GetStart().GetVector() + vOffset;
                    Vector2 vEnd = selfline.GetEnd().GetVector() + vOffset;

                    selfline.GetStart().SetVector(vStart);
                    selfline.GetEnd().SetVector(vEnd);
                }

                // EndDrag runs from the coroutine one frame later, not inside this callback.
                SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnEndEdit());
                return true;
                
            }
            return false ;
            
        }

        // 检测标注所操作线段的匹配的其它线段；
        private void InitDetectedSegs()
        {
            m_DetectedSegs.Clear() ;
            // Outer walls and other waistlines are always targets. Holes and other areas are added
            // only when an area, not a waistline, is being edited.
            m_DetectedSegs.AddRange( GetWallFaceOuterSeg2d() ) ; // 房间 外墙 ;

            if (m_SelectedWaistLine == null)
            {
                m_DetectedSegs.AddRange(GetWallFaceHoleSegs2d()); // 房间 空洞 ;
                m_DetectedSegs.AddRange(GetAllOtherAreaSegs2d()); // 其它面积组里面的面积线 ;
            }

            m_DetectedSegs.AddRange(GetAllOtherWaistlineSegs2d()) ; // 其它的踢脚线；
        }

        // 查找可标注的线段
        private MinoLix.OM.Segment GetOtherSegByLine(MinoLix.OM.Segment line) // wallface 本身的线段（编辑中的线段）
        {
            Vector2 vDir = line.GetDir() ;
            // Only axis-aligned lines, within 0.01 of a unit up, down, left or right vector, can
            // get an other annotation.
            if ( GetDir( vDir ) != Direction.None )
            {
                Vector2 vStart = line.GetStart().GetVector();
                Vector2 vEnd = line.GetEnd().GetVector();

                bool bFind = false;
                float fDistance = 9999f;
                // Distances are measured from the line's midpoint.
                Vector2 vOrigin = (vStart + vEnd) * 0.5f;
                Vector2 vProjection = Vector2.zero ;
                
                // 防止匹配到的线段垂直；
                for (int i = 0; i < m_DetectedSegs.Count; i++)
                {
                    Segment2D tmp = m_DetectedSegs[i] ;
                    // Keeps candidates running in the same or the opposite direction within 0.01.
                    // Perpendicular and diagonal segments are never matched.
                    if (CGMath.IsZeroVector2(tmp.Direction() + vDir, 0.01f) || CGMath.IsZeroVector2(tmp.Direction() - vDir, 0.01f) ) // 平行
                    {
                        Vector2 vTmp = CGMath.ProjectPointToLine(tmp.m_vStart, tmp.Direction(), vOrigin);
                        // The midpoint's foot on the candidate's line must fall on the candidate
                        // segment itself, within 0.01.
                        if (CGMath.IsPointOnSegmentByDistance(tmp.m_vStart, tmp.m_vEnd, vTmp, 0.01f))
                        {
                            float tmpDis = Vector2.Distance(vOrigin, vTmp);
                            // A zero-distance hit is accepted immediately. It skips the side and
                            // crossing checks and stops the search.
                            if (CGMath.IsZeroFloat(tmpDis, 0.001f)) // 正对着本线段；弹出标注的目标点和本线段参考点的距离为 “0”
                            {
                                vProjection = vTmp;
                                bFind = true;
                                break;
                            }

                            if (tmpDis < fDistance)
                            {
                                // Keeps the nearest candidate that lies on the -normal side and
                                // whose connecting span crosses none of the layer's other
                                // segments. Example: for a horizontal line with normal (0,1), a
                                // candidate 1 below is accepted and one 0.5 above is rejected.
                                if (CGMath.IsZeroVector2( ( vTmp - vOrigin ).normalized + line.GetNormal() , 0.01f ) && !IsSegmentIntersectWithSelf(vOrigin, vTmp, line))
                                {
                                    fDistance = tmpDis;
                                    vProjection = vTmp;
                                    bFind = true;
                                }
                            }
                        }
                    }
                }

                if (bFind)
                {
                    // The result is a new segment from the midpoint to the projection, not one of
                    // the detected segments.
                    return new MinoLix.OM.Segment(new MinoLix.OM.OperationVertex(vOrigin, false),
                                            new MinoLix.OM.OperationVertex(vProjection, false),
                                            0.12f);
                }
            }
            return null;
        }

        // 判断和 wallface 自身线段是否相交；没有必要继续生成标注；
        private bool IsSegmentIntersectWithSelf(Vector2 vStart, Vector2 vEnd, MinoLix.OM.Segment exceptLine)
        {
            // Checks every layer segment except the source line. Any one for which
            // SegmentsIntersection returns 0 blocks the annotation.
            List<MinoLix.OM.Segment> lstSeg = m_SelectedObjLayer.GetLayerSegmentList();
            for (int i = 0; i < lstSeg.Count; i++)
            {
                MinoLix.OM.Segment segItem = lstSeg[i];
                if (segItem != exceptLine)
                {
                    Vector2 vCross;
                    int iRet = CGMath.SegmentsIntersection(vStart, vEnd, segItem.GetStart().GetVector(), segItem.GetEnd().GetVector(), out vCross , 0 , 0.001f );
                    if ( iRet == 0 )
                    {
                        return true ;
                    }
                }
            }
            return false ;
        }

        // 开始编辑标注---最后一个参数为编辑此标注相关联的线段，循环中比对标注的 DescribeItem.GetOperationLine 即可；
        // 修改参考线，移动的线为“允许编辑线”，同时两侧的线改变长度保持垂直；此时的被操作对象为 wallface 整体；
        public void BeginEdit( MinoLix.OM.Segment selectedSeg )
        {
            // Ends editing on all self annotations first, so a previous selection's neighbors stop
            // accepting input.
            EndEdit(); // 发生编辑转移的情形； 
            if (selectedSeg != null)
            {
                m_SelectedSeg = selectedSeg;
                List<MinoLix.OM.Segment> lstSeg = m_SelectedObjLayer.GetLayerSegmentList();
                // The neighbors wrap around the loop. With 4 segments, index 0 gives last 3 and
                // next 1, and index 3 gives last 2 and next 0. If IndexOf returns -1, last becomes
                // Count-1 and next becomes 0.
                int index = lstSeg.IndexOf(selectedSeg);
                int iLast = index <= 0 ? lstSeg.Count - 1 : index - 1;
                int iNext = index >= lstSeg.Count - 1 ? 0 : index + 1;
                m_LastSeg = lstSeg[iLast];
                m_NextSeg = lstSeg[iNext];

                // Relies on the self annotation list matching the layer order built in
                // ResetDescribe.
                m_LastDes = m_lstSelfSegDes[iLast];
                m_NextDes = m_lstSelfSegDes[iNext];

                // The selected segment is moved by editing its neighbors' lengths, not its own
                // annotation.
                m_LastDes.BeginEdit(OnEditLastLine);
                m_NextDes.BeginEdit(OnEditNextLine);
            }
        }

        // 编辑踢脚线线宽；；；此种情形只有一条线段；
        private void BeginEditWaistlineWidthSeg( MinoLix.OM.Segment seg )
        {
            if (seg != null)
            {
                List<MinoLix.OM.Segment> lstSeg = m_SelectedObjLayer.GetLayerSegmentList();
                int index = lstSeg.IndexOf(seg);
                // Assumes ResetDescribe has already filled the annotation list in layer order.
                m_lstSelfSegDes[index].BeginEdit(OnEditWaistLineWidthLine);
            }
        }

        private void EndEdit()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].EndEdit();
            }
        }
        
        // 编辑修改踢脚线厚度；
        private void OnEditWaistLineWidthLine(string strValue)
        {
            float fValue = 0f;
            if (float.TryParse(strValue.ToString(), out fValue) && fValue * DefaultProperty.UNIT_RATIO > 0.01f)
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                float fHeightLimit = m_SelectedWaistLine.GetMinHeight();
                float fHeight = m_WallFaceData.Height;
                // The new width plus the waistline's minimum height must fit within the wall
                // height.
                if (fHeightLimit + fValue <= fHeight)
                {
                    List<MinoLix.OM.Segment> lstSeg = m_SelectedObjLayer.GetLayerSegmentList();
                    for (int i = 0; i < lstSeg.Count; i++)
                    {
                        MinoLix.OM.OperationVertex vertex = lstSeg[i].GetStart();
                        Vector2 vValue = vertex.GetVector();
                        // Only vertices below -(minHeight + 0.001), on the far edge, move to
                        // -(minHeight + new width). Example: with minHeight 0.1 and a new width of
                        // 0.12, the edge moves to y = -0.22.
                        if (vValue.y < -(fHeightLimit + 0.001f))
                        {
                            vValue.y = -(fHeightLimit + fValue);
                            vertex.SetVector(vValue);
                        }
                    }

                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnEndEdit());
                    return;
                }
            }
            // Rejected input restores every self annotation's text from the current geometry.
            RefreshSelfSegDesText();
        }
        
        // 编辑修改此线段前面和后面相连的两个线段以保持平行：当前选中线段的Last 位置；
        private void OnEditLastLine(string strValue)
        {
            Vector2 vStart = m_LastSeg.GetStart().GetVector();
            float fOldValue = m_LastSeg.Length ;
            float fValue = 0f ;
            // Accepted lengths lie between 0.01 m and the old length plus 10 m, both given in
            // display units.
            if (float.TryParse(strValue.ToString(), out fValue) && fValue < ( fOldValue + 10f ) * DefaultProperty.UNIT_RATIO && fValue > 0.01f * DefaultProperty.UNIT_RATIO )
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                if (CGMath.IsZeroFloat(fValue - fOldValue, 0.001f)) // 防呆
                {
                    return;
                }

                // The last segment's start stays fixed. Its far end moves along its own direction
                // to the new length and becomes the selected segment's new start.
                Vector2 vLastDir = m_LastSeg.GetDir(); // 方向必须与选中线段方向垂直，y 轴不变；
                Vector2 vMidEnd = vStart + vLastDir * fValue;

                Vector2 vNextEnd = m_NextSeg.GetEnd().GetVector();
                Vector2 vNextDir = - m_NextSeg.GetDir();
                
                Vector2 vSelfDir = m_SelectedSeg.GetDir();

                Vector2 vCross;
                // The new end of the selected segment is where a line through vMidEnd parallel to
                // the selected segment meets the next segment's line. Example: last (0,0)-(0,2),
                // selected (0,2)-(3,2), next (3,2)-(3,0); editing last to 2.5 gives
                // (0,2.5)-(3,2.5) and next (3,2.5)-(3,0).
                int iRet = CGMath.LineLineIntersection(vMidEnd, vSelfDir, vNextEnd, vNextDir, out vCross );
                // The change is applied only if an intersection is found and both the new selected
                // segment and the next segment stay longer than 0.01.
                if ( iRet == 0 && Vector2.Distance(vMidEnd , vCross ) > 0.01f && Vector2.Distance( vCross , vNextEnd ) > 0.01f )
                {
                    m_SelectedSeg.GetStart().SetVector(vMidEnd);
                    m_SelectedSeg.GetEnd().SetVector(vCross);

                    // Shared corners are written to both the neighbors and the selected segment so
                    // the loop stays closed.
                    m_LastSeg.GetEnd().SetVector(vMidEnd);
                    m_NextSeg.GetStart().SetVector(vCross);

                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnEndEdit());
                    return;
                }
            }
            // A failed attempt refreshes only this annotation's text. The unchanged-value return
            // above skips the refresh.
            m_LastDes.OnRefreshText();
        }

        // 编辑修改此线段前面和后面相连的两个线段以保持平行：当前选中线段的 匹配线段位置;
        private void OnEditNextLine(string strValue)
        {
            Vector2 vEnd = m_NextSeg.GetEnd().GetVector();
            float fOldValue = m_NextSeg.Length;
            float fValue = 0f;
            if (float.TryParse(strValue.ToString(), out fValue) && fValue < (fOldValue + 10f) * DefaultProperty.UNIT_RATIO && fValue > 0.01f * DefaultProperty.UNIT_RATIO)
            {
                fValue /= DefaultProperty.UNIT_RATIO;
                if (CGMath.IsZeroFloat(fValue - fOldValue, 0.001f)) // 防呆
                {
                    return;
                }

                Vector2 vNextDir = -m_NextSeg.GetDir();
                // Mirrors OnEditLastLine: the next segment's end stays fixed, and its start moves
                // back along it by the new length.
                Vector2 vMidEnd = vEnd + vNextDir * fValue ;

                Vector2 vLastEnd = m_LastSeg.GetStart().GetVector() ;
                Vector2 vLastDir = m_LastSeg.GetDir();

                Vector2 vSelfDir = m_SelectedSeg.GetDir();

                Vector2 vCross;
                // Searches backward along -vSelfDir to the last segment's line. In the earlier
                // rectangle, editing next to 1.5 gives a selected segment of (0,1.5)-(3,1.5).
                int iRet = CGMath.LineLineIntersection(vMidEnd, -vSelfDir, vLastEnd, vLastDir , out vCross );
                if ( iRet == 0 && Vector2.Distance(vCross , vMidEnd ) > 0.01f && Vector2.Distance( vLastEnd , vCross ) > 0.01f )
                {
                    m_SelectedSeg.GetStart().SetVector(vCross);
                    m_SelectedSeg.GetEnd().SetVector(vMidEnd);

                    m_NextSeg.GetStart().SetVector(vMidEnd);
                    m_LastSeg.GetEnd().SetVector(vCross);
                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnEndEdit());
                    return;
                }
            }
            m_NextDes.OnRefreshText();
        }

        //修改结束之后调用一次；
        private System.Collections.IEnumerator OnEndEdit()
        {
            // Waits one frame so EndDrag runs after the edit callback that scheduled it has
            // returned.
            yield return 0 ;
            Sington<WallFaceOperation>.Instance().EndDrag(); // 修改结束 ，保持房间 Wallface 的 Operation 数据；
        }

        // 重绘标注文字；
        private void RefreshSelfSegDesText()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnRefreshText();
            }
        }        
        #endregion

        #region Wallface 屏蔽数据相关
        private List<Segment2D> GetAllOtherAreaSegs2d()
        {
            List<Segment2D> lstSeg = new List<Segment2D>();
            List<WallFaceArea> areas = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                WallFaceArea area = areas[i];
                // The area being edited is excluded, so it cannot be its own annotation target.
                if (area != m_SelectedArea)
                {
                    lstSeg.AddRange( GetAreaSegment2d(area) ) ;
                }
            }
            return lstSeg;
        }

        private List<Segment2D> GetAllOtherWaistlineSegs2d()
        {
            List<Segment2D> lstSeg = new List<Segment2D>();
            List<WallFaceWaistLine> waistlines = m_WallFaceData.AreaGroup.GetWaistLines(); 
            for (int i = 0; i < waistlines.Count; i++)
            {
                WallFaceWaistLine waistline = waistlines[i];
                if (waistline != m_SelectedWaistLine)
                {
                    lstSeg.AddRange(GetWaistlineSegment2d(waistline));
                }
            }
            return lstSeg;
        }

        private List<Segment2D> GetAreaSegment2d(WallFaceArea area)
        {
            List<Segment2D> lstSeg = new List<Segment2D>();
            List<Vector2> lstV = area.GetInnerPoints();
            // Appending the first point closes the loop: n points give n segments. An empty point
            // list throws at lstV[0].
            lstV.Add(lstV[0]);
            for (int i = 0; i < lstV.Count - 1; i++)
            {
                lstSeg.Add(new Segment2D(lstV[i], lstV[i + 1]));
            }
            return lstSeg;
        }

        private List<Segment2D> GetWaistlineSegment2d(WallFaceWaistLine waistline)
        {
            List<Segment2D> lstSeg = new List<Segment2D>();
            List<Vector2> lstV = waistline.GetOuterPoints();
            lstV.Add(lstV[0]);
            for (int i = 0; i < lstV.Count - 1; i++)
            {
                lstSeg.Add(new Segment2D(lstV[i], lstV[i + 1]));
            }
            return lstSeg;
        }

        // 房间 外墙 ;
        private List<Segment2D> GetWallFaceOuterSeg2d()
        {
            if (m_WallFaceOuterSegs.Count <= 0)
            {
                List<Vector2> points = m_WallFaceData.GetOuterPoints();
                // Starting from the last point makes the closing edge the first segment, so n
                // points give n segments. An empty contour throws.
                Vector2 vFirst = points[points.Count - 1];
                foreach (Vector2 item in points)
                {
                    Segment2D seg2D = new Segment2D(vFirst, item);
                    m_WallFaceOuterSegs.Add(seg2D);
                    vFirst = item;
                }
            }

            return m_WallFaceOuterSegs;
        }

        // 房间 空洞 ; 注意识别踢脚线空洞；；；踢脚线对象里面的空洞不应该属于 detect 对象
        private List<Segment2D> GetWallFaceHoleSegs2d()
        {
            if (m_WallFaceHoleSegs.Count <= 0)
            {
                List<WallFaceHoleData> holes = m_WallFaceData.HoleDatas;
                for (int i = 0; i < holes.Count; i++)
                {
                    WallFaceHoleData holeItem = holes[i];
                    // Skirting-line holes are excluded, so they never become annotation targets.
                    if (!holeItem.IsSkirtingLine)
                    {
                        List<Vector2> points = holeItem.GetOuterPoints();
                        Vector2 vFirst = points[points.Count - 1];
                        foreach (Vector2 item in points)
                        {
                            Segment2D seg2D = new Segment2D(vFirst, item);
                            m_WallFaceHoleSegs.Add(seg2D);
                            vFirst = item;
                        }
                    }
                }
            }
            return m_WallFaceHoleSegs;
        }
        #endregion

        #region SegmentDescribe 相关
        // 自身的标注：线性需要计算；
        private void AddSelfDescribe(MinoLix.OM.Segment seg)
        {
            SegmentDescribe segDescribe = new SegmentDescribe( GetSelectedObj() , seg, caliberRule , 0.1f, m_delMeterToScreen);
            m_lstSelfSegDes.Add(segDescribe);
        }

        // 其它对象的标注：线性是固定的；
        private SegmentDescribe AddOtherDescribe(MinoLix.OM.Segment seg)
        {
            SegmentDescribe segDescribe = new SegmentDescribe( GetSelectedObj() , seg, caliberRule , 0, m_delMeterToScreen);
            // Other annotations have their side parts hidden and are refreshed right away, before
            // any later show call.
            segDescribe.HideSide();
            segDescribe.OnRefresh();
            m_lstOtherSegDes.Add(segDescribe);

            return segDescribe ;
        }

        // 获得选中对象
        private LogicObject GetSelectedObj()
        {
            // When both an area and a waistline are set, the area is used as the annotation owner.
            if( m_SelectedArea != null ) return m_SelectedArea ;
            return m_SelectedWaistLine ;
        }

        // 获取描述的实例对象；
        public List<ColorSegment2D> GetSelfColSeg2DList()
        {
            List<ColorSegment2D> col2DList = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                col2DList.AddRange(m_lstSelfSegDes[i].GetColorSegment2D());
            }
            return col2DList;
        }
        
        // 获取描述的实例对象；
        public List<ColorSegment2D> GetOtherColSeg2DList()
        {
            List<ColorSegment2D> col2DList = new List<ColorSegment2D>();
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                col2DList.AddRange(m_lstOtherSegDes[i].GetColorSegment2D());
            }
            return col2DList;
        }

        // 清空标注
        public void ClearSegDescribes()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnDestroy();
            }

            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnDestroy();
            }

            // Also resets the edit-neighbor state. The selection itself is kept until
            // ClearSelected.
            m_DetectedSegs.Clear();
            
            m_lstSelfSegDes.Clear();
            m_lstOtherSegDes.Clear();

            m_SelectedSeg = null;
            m_LastSeg = null;
            m_NextSeg = null;

            m_LastDes = null;
            m_NextDes = null;
        }

        // 清空 详情页面的数据
        public void ClearSelected()
        {
            m_SelectedArea = null;
            m_SelectedObjLayer = null;
            m_SelectedWaistLine = null;
        }
        #endregion

        public void OnShowSelfSeg()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnShow();
            }
        }

        public void OnShowOtherSeg()
        {
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnShow();
            }
        }

        public void OnHideSelfSeg()
        {
            for (int i = 0; i < m_lstSelfSegDes.Count; i++)
            {
                m_lstSelfSegDes[i].OnHide();
            }
        }

        public void OnHideOtherSeg()
        {
            for (int i = 0; i < m_lstOtherSegDes.Count; i++)
            {
                m_lstOtherSegDes[i].OnHide();
            }
        }

        // 判断方向
        private Direction GetDir(Vector2 vDir)
        {
            Direction dir = Direction.None ;
            // A vector gets an axis direction only when it is within 0.01 of one of the four unit
            // axis vectors. Anything else, including non-unit vectors, yields None.
            if ( CGMath.IsZeroVector2( vDir - Vector2.up , 0.01f ) ) 
            {
                dir = Direction.Up ;
            }
            else if ( CGMath.IsZeroVector2( vDir - Vector2.down , 0.01f ) ) 
            {
                dir = Direction.Down ;
            }
            else if ( CGMath.IsZeroVector2( vDir - Vector2.left , 0.01f ) ) 
            {
                dir = Direction.Left ;
            }
            else if ( CGMath.IsZeroVector2( vDir - Vector2.right , 0.01f ) ) 
            {
                dir = Direction.Right ;
            }
            return dir ;
        }
    }
}
