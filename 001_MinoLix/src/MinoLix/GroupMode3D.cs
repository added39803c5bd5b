/*
 * Drags a furniture group in 3D through the MonoActor on the main item's parent object. The drag
 * is recorded as an undoable GroupDragAction, begun in Enter and ended a frame after Exit when a
 * move took place. While the mode renders, it draws clearance guides for the main item. In a
 * CupTVState they run from each edge of its top footprint to the nearest facing wall of the room
 * under the cursor. For other wall-placed items they run from each side of its outline to the top,
 * bottom and ends of the wall under the cursor. Four static TextMesh labels, created by the first
 * instance and shared by later ones, show the distances.
 */
using AutodeskAPI;
using MinoLix.CupboardTool;
using MinoLix.Game;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using PritaDex.OM.GPCWrapper;
using MinoLix.Actions;
using MinoLix.Main;
using MinoLix.OM;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix
{
    public class GroupMode3D : OperationMode
    {
        private CupboardItem m_MainObj;
        private MonoActor m_MoveInst;
        private Game.Main.Group m_Group;
        private Vector3 m_InitHit = Vector3.zero;
        private Ray m_InitRay;
        /// <summary>
        /// Created on first construction and never destroyed by this class. DrawDistance pairs l,
        /// r, b and f with top-footprint edges 0 to 3. DrawOnWallObjDistance uses f for the top
        /// gap, b for the bottom gap, l for the wall segment's start side and r for its end side.
        /// </summary>
        private static GameObject s_fText3D;//前,下边的3D文字(世界坐标，随家具变化)
        private static GameObject s_bText3D;//后,上边的3D文字(世界坐标，随家具变化)
        private static GameObject s_lText3D;//左边3D文字
        private static GameObject s_rText3D;//右边3D文字
        public GroupMode3D(Game.Main.Group group, Ray initRay, Vector3 initHit)
        {
            m_Group = group;
            m_MainObj = group.MainItem;
            // The MonoActor is looked up on the main item's parent, so moving it carries the whole
            // group. The main item's transform must have a parent, because the null test only
            // covers the resulting GameObject.
            GameObject obj = m_MainObj.GetTransform().parent.gameObject;
            if (obj != null)
            {
                m_MoveInst = obj.GetComponent<MonoActor>();
                m_InitRay = initRay;
                m_InitHit = initHit;
            }

            // Each label is created only when its static slot is still null, so later instances
            // reuse the same four objects.
            if (null == s_fText3D)
            {
                s_fText3D = Load3DText();
            }
            if (null == s_bText3D)
            {
                s_bText3D = Load3DText();
            }
            if (null == s_lText3D)
            {
                s_lText3D = Load3DText();
            }
            if (null == s_rText3D)
            {
                s_rText3D = Load3DText();
            }
        }

        internal override void Enter()
        {
            // Begin runs only when a move starts. If the group is animating, no move starts, Exit
            // then sees IsMoving false and skips End, so the begin and end calls stay paired.
            if (m_MoveInst != null && !m_Group.IsGroupAnimating())
            {
                ActionManager.Get(ActionType.AMT_Cupboard).Begin<GroupDragAction>(m_MainObj);
                m_MoveInst.StartMove(m_InitRay, m_InitHit);
            }
        }

        internal override void Exit()
        {
            if (m_MoveInst != null)
            {
                bool isMoved = m_MoveInst.IsMoving();
                m_MoveInst.StopMove();
                if (isMoved)
                {
                    m_MoveInst.StartCoroutine(DoneMove());
                }
            }

            // The labels are hidden on every exit, even when no move took place, so they do not
            // stay in the scene after the mode ends.
            s_fText3D.SetActive(false);
            s_bText3D.SetActive(false);
            s_lText3D.SetActive(false);
            s_rText3D.SetActive(false);
        }

        public override void OnRender()
        {
            if (m_MoveInst != null)
            {
                // A CupTVState parent takes precedence, so floor clearances are drawn there even
                // for wall-placed items.
                if (Parent is CupTVState)
                {
                    DrawDistance(m_MainObj);
                }
                else if(m_MainObj.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                {
                    DrawOnWallObjDistance(m_MainObj);
                }
            }
        }

        IEnumerator DoneMove()
        {
            // Closes the action one frame after the move stops, passing the view's UpdateUndoRedo
            // as the callback.
            yield return 0;
            ActionManager.Get(ActionType.AMT_Cupboard).End(Sington<UIController>.Instance().GetView<CupboardEditView>().UpdateUndoRedo);
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // A release with no move in progress opens the right menu for the whole group rather
            // than for the main item alone. The current state must be a CupboardEditState for the
            // call to succeed.
            if (m_MoveInst != null && !m_MoveInst.IsMoving())
            {
                CupboardEditState curState = Sington<StateMgr>.Instance().GetCurState() as CupboardEditState;
                curState.ShowRightMenu(m_Group);
            }
            return true;
        }

        protected void DrawDistance(Object3D obj3D)
        {
            // The early returns for a missing room, missing floor or a footprint without four
            // points leave the labels as they were. Only a ray miss or a hit on non-floor geometry
            // hides them.
            if (obj3D == null || null == obj3D.GetRoot())
            {
                return;
            }
            HitResult result;
            if (HitCheck.HSRaycast(Sington<CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out result, HitCheck.BSPCheckedLayers))
            {
                // Only floor and area polygons count. An area is resolved to its room through the
                // tile that owns it.
                if (null != result.HitPolyon && (result.HitPolyon.PolyFlag == PolygonFlag.Floor || result.HitPolyon.PolyFlag == PolygonFlag.Area))
                {
                    Game.HouseManager.Room room = result.HitPolyon.ObjRelated as Game.HouseManager.Room;
                    if (null == room)
                    {
                        Game.HouseManager.Area area = result.HitPolyon.ObjRelated as Game.HouseManager.Area;
                        Game.HouseManager.TileArea tile = Sington<AreaOperation>.Instance().GetTile(area);
                        if (null != tile)
                        {
                            room = tile.GetOwner<Game.HouseManager.Room>();
                        }
                    }
                    if (null == room)
                    {
                        return;
                    }
                    Game.HouseManager.Floor floor = room.GetOwner<Game.HouseManager.Floor>();
                    if (null == floor)
                    {
                        return;
                    }
                    // Guides are drawn at the top of the storey, its start height plus its height;
                    // for start 0 and height 2.8 they sit at 2.8.
                    float floorHeight = floor.GetStartHeight() + floor.GetHeight();

                    // Thickness is 0.01 times the top-view camera's orthographic coefficient, the
                    // same factor used for both the outline and the distance lines.
                    float coefficient = SingtonWithComponent<SystemManager>.Instance().m_TopViewCamerCtrl.GetOrthographicCoefficient();

                    List<Vector2> topPolygon2d = obj3D.GetTopPolygon2();
                    if (topPolygon2d.Count != 4)
                    {
                        return;
                    }

                    Vector2[] edgeNormals = new Vector2[4];
                    Vector2[] edgeCenters = new Vector2[4];
                    // Edge i runs from point i to point i+1, wrapping from 3 to 0. Its unit normal
                    // and midpoint are stored, and the edge is drawn as part of the outline. For
                    // an edge from (0,0) to (2,0) the midpoint is (1,0).
                    for (int i = 0; i < 4; i++)
                    {
                        edgeNormals[i] = CGMath.VectorNormal(topPolygon2d[i] - topPolygon2d[(i + 1) % 4]).normalized;
                        edgeCenters[i] = (topPolygon2d[i] + topPolygon2d[(i + 1) % 4]) * 0.5f;
                        GLDraw.DrawThickLine3D(CGMath.Vector2ToVector3(topPolygon2d[i], floorHeight), CGMath.Vector2ToVector3(topPolygon2d[(i + 1) % 4], floorHeight), Color.green, 32, 0.01f * coefficient);
                    }

                    // One candidate list per footprint edge, filled with projections of that
                    // edge's midpoint onto walls that face it.
                    List<Vector2>[] segmentCollection = { new List<Vector2>(), new List<Vector2>(), new List<Vector2>(), new List<Vector2>() };

                    Polygon allPolys = room.GetInnerPolygon();

                    for (int index = 0; index < allPolys.NofContours; ++index)
                    {
                        // Each contour is cleaned by merging collinear points (0.0001 tolerance)
                        // and points closer than 0.01. It is skipped if fewer than three points
                        // remain and is made clockwise, so segment normals follow a consistent
                        // winding.
                        List<Vector2> _lstPoints2D = CGMath.MergeCollinearPoints(allPolys.GetContour(index).ToList(), 0.0001f);
                        CGMath.MergeSamePoints(ref _lstPoints2D, 0.01f);
                        if (_lstPoints2D.Count < 3)
                        {
                            continue;
                        }
                        if (!CGMath.IsPolygonInClockOrder(_lstPoints2D))
                        {
                            _lstPoints2D.Reverse();
                        }

                        // Hole contours flip their segment normals relative to outer contours.
                        float direction = allPolys.ContourIsHole[index] ? -1 : 1;
                        for (int i = 0; i < _lstPoints2D.Count; ++i)
                        {
                            Vector2 currentDirection = (CGMath.VectorNormal(_lstPoints2D[(i + 1) % _lstPoints2D.Count] - _lstPoints2D[i])).normalized * direction;
                            for(int j = 0; j < 4; ++j)
                            {
                                // A wall segment faces edge j when their normals are opposite
                                // within about 0.8 degrees (a dot product below -0.9999). Every
                                // path in this block breaks, so a segment is tested only against
                                // the first edge it faces and adds at most one point.
                                if (Vector2.Dot(currentDirection, edgeNormals[j]) < -0.9999f)
                                {
                                    //点在家具的传线上
                                    Segment2D seg2D = new Segment2D(_lstPoints2D[i], _lstPoints2D[(i + 1) % _lstPoints2D.Count]);
                                    // The edge midpoint is projected onto the wall line. The point
                                    // is kept only if it falls on the segment (0.001 tolerance)
                                    // and lies on the side the edge normal points to.
                                    Vector2 proj = CGMath.ProjectPointToLine(seg2D.m_vStart, seg2D.Direction(), edgeCenters[j]);
                                    if (false == CGMath.IsPointOnSegment(seg2D.m_vStart, seg2D.m_vEnd, proj, 0.001f))
                                    {
                                        break;
                                    }
                                    //是否是正的
                                    if (Vector2.Dot((proj - edgeCenters[j]).normalized, edgeNormals[j]) <= 0.0001f)
                                    {
                                        break;
                                    }

                                    segmentCollection[j].Add(proj);
                                    break;
                                }
                            }
                        }
                    }

                    // The labels are listed so that index k matches footprint edge k.
                    GameObject[] textObj = { s_lText3D, s_rText3D, s_bText3D, s_fText3D };
                    for (int k = 0; k < 4; ++k)
                    {
                        List<Vector2> SegList = segmentCollection[k];
                        // An edge with no facing wall hides its label, so text from an earlier
                        // frame does not remain.
                        if (SegList.Count < 1)
                        {
                            textObj[k].SetActive(false);
                        }
                        else
                        {
                            // Picks the candidate nearest the edge midpoint. With candidates at
                            // distances 1.5 and 0.8 it picks 0.8, shown as 0.80 at the middle of
                            // the guide line.
                            int matchIndex = 0;
                            float distance = (SegList[0] - edgeCenters[k]).magnitude;
                            for (int index = 1; index < SegList.Count; ++index)
                            {
                                float newDis = (SegList[index] - edgeCenters[k]).magnitude;
                                if (newDis < distance)
                                {
                                    distance = newDis;
                                    matchIndex = index;
                                }
                            }
                            Vector3 center = CGMath.Vector2ToVector3(edgeCenters[k], floorHeight);
                            Vector3 matchpoint = CGMath.Vector2ToVector3(SegList[matchIndex], floorHeight);
                            textObj[k].SetActive(true);
                            // The label is laid flat with a 90-degree x rotation, matching
                            // Load3DText.
                            textObj[k].transform.localEulerAngles = new Vector3(90f, 0f, 0f);
                            textObj[k].transform.position = (center + matchpoint) * 0.5f;
                            textObj[k].GetComponent<TextMesh>().text = distance.ToString("f2");
                            GLDraw.DrawThickLine3D(center, matchpoint, Color.green, 32, 0.01f * coefficient);
                        }
                    }
                }
                else
                {
                    s_fText3D.SetActive(false);
                    s_bText3D.SetActive(false);
                    s_lText3D.SetActive(false);
                    s_rText3D.SetActive(false);
                }
            }
            else
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
            }
        }

        protected void DrawOnWallObjDistance(Object3D obj3D)
        {
            HitResult result;
            // A ray miss, a non-wall polygon, a polygon without a Wall, or a null segment further
            // down each hide all four labels and return.
            if (!HitCheck.HSRaycast(Sington<CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out result, HitCheck.BSPCheckedLayers) || null == result.HitPolyon || result.HitPolyon.PolyFlag != PolygonFlag.Wall)
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            Game.HouseManager.Wall room = result.HitPolyon.ObjRelated as Game.HouseManager.Wall;
            if (null == room)
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            Vector3[] coefficient = new Vector3[4];
            Vector3 pos = obj3D.GetPosition();
            // GetWallObject3DSidePoint supplies the corners: 0 and 1 along the top, 2 and 3 along
            // the bottom. The outline is drawn at a fixed thickness of 0.01 (coefficient 1.0).
            coefficient = GetWallObject3DSidePoint(obj3D, pos);
            DrawObj3DSideLine(coefficient, 1.0f);
            // The hit normal, flattened to 2D, selects which face segment of the wall is measured
            // against.
            Segment2D seg = room.GetSegment2D(CGMath.Vector3ToVector2(result.HitInfo.normal));
            if (null == seg)
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            // The wall face runs from the current floor's start height up to start plus height.
            // point1 and point2 are the top corners at the segment's start and end; point3 and
            // point4 are the bottom corners.
            Game.HouseManager.Floor floor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            Vector3 point1 = CGMath.Vector2ToVector3(seg.m_vStart, floor.GetStartHeight() + floor.GetHeight());
            Vector3 point2 = CGMath.Vector2ToVector3(seg.m_vEnd, floor.GetStartHeight() + floor.GetHeight());
            Vector3 point3 = CGMath.Vector2ToVector3(seg.m_vStart, floor.GetStartHeight());
            Vector3 point4 = CGMath.Vector2ToVector3(seg.m_vEnd, floor.GetStartHeight());
            // Midpoints of the outline's bottom, top, start-side and end-side edges. Each is
            // projected onto the matching boundary of the wall face.
            Vector3 objbmid = (coefficient[3] + coefficient[2]) * 0.5f;
            Vector3 objumid = (coefficient[1] + coefficient[0]) * 0.5f;
            Vector3 objlmid = (coefficient[0] + coefficient[3]) * 0.5f;
            Vector3 objrmid = (coefficient[2] + coefficient[1]) * 0.5f;
            Vector3 projbpoint = CGMath.ProjectPointToLine(point3, point3 - point4, objbmid);
            Vector3 projupoint = CGMath.ProjectPointToLine(point1, point1 - point2, objumid);
            Vector3 projlpoint = CGMath.ProjectPointToLine(point3, point3 - point1, objlmid);
            Vector3 projrpoint = CGMath.ProjectPointToLine(point4, point4 - point2, objrmid);
            GLDraw.DrawThickLine3D(objbmid, projbpoint, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(objumid, projupoint, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(objlmid, projlpoint, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(objrmid, projrpoint, Color.green, 32, 0.01f);
            // Each label's forward axis points opposite the hit normal, it sits at the middle of
            // its guide line, and it shows the line's length to two decimals. An item whose top
            // middle is at 2.0 under a face top at 2.8 gets 0.80, placed at height 2.4.
            s_fText3D.SetActive(true);
            s_fText3D.transform.rotation = Quaternion.LookRotation(-result.HitInfo.normal);
            s_fText3D.transform.position = objumid + (projupoint - objumid).normalized * (projupoint - objumid).magnitude * 0.5f;
            s_fText3D.GetComponent<TextMesh>().text = (projupoint - objumid).magnitude.ToString("f2");

            s_bText3D.SetActive(true);
            s_bText3D.transform.rotation = Quaternion.LookRotation(-result.HitInfo.normal);
            s_bText3D.transform.position = objbmid + (projbpoint - objbmid).normalized * (projbpoint - objbmid).magnitude * 0.5f;
            s_bText3D.GetComponent<TextMesh>().text = (projbpoint - objbmid).magnitude.ToString("f2");

            s_lText3D.SetActive(true);
            s_lText3D.transform.rotation = Quaternion.LookRotation(-result.HitInfo.normal);
            s_lText3D.transform.position = objlmid + (projlpoint - objlmid).normalized * (projlpoint - objlmid).magnitude * 0.5f;
            s_lText3D.GetComponent<TextMesh>().text = (projlpoint - objlmid).magnitude.ToString("f2");

            s_rText3D.SetActive(true);
            s_rText3D.transform.rotation = Quaternion.LookRotation(-result.HitInfo.normal);
            s_rText3D.transform.position = objrmid + (projrpoint - objrmid).normalized * (projrpoint - objrmid).magnitude * 0.5f;
            s_rText3D.GetComponent<TextMesh>().text = (projrpoint - objrmid).magnitude.ToString("f2");
        }

        /// <summary>
        /// Draws the closed loop 0-1-2-3-0, so points needs at least four entries; the thickness is
        /// 0.01 times coefficient.
        /// </summary>
        protected void DrawObj3DSideLine(Vector3[] points, float coefficient)
        {
            GLDraw.DrawThickLine3D(points[0], points[1], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[1], points[2], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[2], points[3], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[3], points[0], Color.green, 32, 0.01f * coefficient);
        }

        /// <summary>
        /// The item position is taken as the middle of its top edge: x spans half the width either
        /// way, and y goes a full height downward. For example, width 2 and height 1 give corners
        /// at x ±1 with the bottom edge 1 lower. The item faces the viewer, so corner 0 (left as
        /// seen from in front, where the wall segment starts) lies on its local right.
        /// </summary>
        protected Vector3[] GetWallObject3DSidePoint(Object3D obj3D, Vector3 obj3DPos)
        {
            // Directions come from the root's local-to-world matrix and are normalized, so the
            // span lengths come only from the spawn size times GetAbsScale.
            Vector3 xSpan = obj3D.GetRoot().transform.localToWorldMatrix.MultiplyVector(Vector3.left).normalized * 0.5f * (obj3D.GetSpawnInfo().GetSize().x * obj3D.GetAbsScale().x);
            Vector3 ySpan = obj3D.GetRoot().transform.localToWorldMatrix.MultiplyVector(Vector3.up).normalized * (obj3D.GetSpawnInfo().GetSize().y * obj3D.GetAbsScale().y);
            return new[] { obj3DPos - xSpan, obj3DPos + xSpan, obj3DPos + xSpan - ySpan, obj3DPos - xSpan - ySpan };
        }

        private GameObject Load3DText()
        {
            // Instantiates the 3Dtext prefab from Resources at 0.03 scale, laid flat and inactive
            // until a draw method positions and shows it.
            GameObject temp = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Models/3Dtext"));
            temp.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            temp.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            temp.SetActive(false);
            return temp;
        }
    }
}
