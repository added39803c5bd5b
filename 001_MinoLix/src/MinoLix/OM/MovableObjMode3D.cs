/*
 * Drags one movable object and draws distance guides while it moves. The constructor finds the
 * object's MonoActor and creates four shared text labels the first time they are needed. Enter
 * opens a drag action and starts the actor's move. Exit stops the move and, only if a move was
 * still running, ends the action one frame later. Each OnRender takes one of two measuring paths:
 * in the two top-view states it measures from the object's footprint edges to the nearest room
 * walls, and elsewhere it measures a wall-placed object to the edges of the wall under the cursor.
 * Both paths write to the same four static labels and hide them when nothing can be measured.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.OM
{
    public class MovableObjMode3D : OperationMode
    {
        private Game.MovableObject m_obj3D;
        /// <summary>
        /// Stays null when the object has no root. Enter, OnRender and OnLButtonUp then skip their
        /// work, and Exit only hides the labels.
        /// </summary>
        private MonoActor m_MoveInst;
        /// <summary>
        /// The ray and hit point are handed to StartMove in Enter, and are set only when a root
        /// exists.
        /// </summary>
        private Vector3 m_InitHit = Vector3.zero;
        private Ray m_InitRay;
        /// <summary>
        /// These fields are static, so every instance of this mode shares one set of labels and the
        /// labels outlive any single drag.
        /// </summary>
        private static GameObject s_fText3D;
        private static GameObject s_bText3D;
        private static GameObject s_lText3D;
        private static GameObject s_rText3D;
        /// <summary>
        /// Passed to End after the drag finishes. It stays null when the caller gives none.
        /// </summary>
        private System.Action m_ActionEndCallBack;
        public MovableObjMode3D(Game.MovableObject obj,
                                Ray initRay,
                                Vector3 initHit,
                                System.Action actionEndCallBack = null)
            : base()
        {
            m_obj3D = obj;
            GameObject obj3D = obj.GetRoot();
            // Without a root, the actor, ray and hit stay at their defaults, but the labels are
            // still prepared below.
            if (obj3D != null)
            {
                m_MoveInst = obj3D.GetComponent<MonoActor>();
                m_InitRay = initRay;
                m_InitHit = initHit;
            }
            // Unity overloads == for GameObject, so a label destroyed with its scene also tests
            // equal to null and is created again here.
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
            if (actionEndCallBack != null)
            {
                m_ActionEndCallBack = actionEndCallBack;
            }
        }

        internal override void Enter()
        {
            if (null != m_MoveInst)
            {
                // Begin here is paired with the End call in DoneMove, which runs only when Exit
                // finds the actor still moving.
                MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D).Begin<MinoLix.Actions.Obj3DDragAction>(m_obj3D);
                m_MoveInst.StartMove(m_InitRay, m_InitHit);
            }
        }
        internal override void Exit()
        {
            if (null != m_MoveInst)
            {
                // This is read before StopMove, so it records whether a move was in progress when
                // the mode was left.
                bool bIsMove = m_MoveInst.IsMoving();
                m_MoveInst.StopMove();

                if (bIsMove)
                {
                    // The coroutine is hosted on the actor because this mode is not a component
                    // and cannot run one itself.
                    m_MoveInst.StartCoroutine(DoneMove());
                }
            }
            // These are hidden even when no actor was found, so no label drawn by this mode stays
            // visible after the mode is left.
            s_fText3D.SetActive(false);
            s_bText3D.SetActive(false);
            s_lText3D.SetActive(false);
            s_rText3D.SetActive(false);
        }
        IEnumerator DoneMove()
        {
            // Yielding 0 resumes on the next frame, so End runs one frame after StopMove.
            yield return 0;
            MinoLix.Actions.ActionManager.Get(MinoLix.Actions.ActionType.AMT_3D).End(m_ActionEndCallBack);
        }
        public override bool OnLButtonUp(Vector3 pos)
        {
            // if mouse upper used hit to stop moving at first, and
            // should not display ui on MovableObject at that time.
            if (null != m_MoveInst && false == m_MoveInst.IsMoving() && m_obj3D.IsSelected)
            {
                Game.Furniture furniture = m_obj3D as Game.Furniture;
                if (furniture != null)
                {
                    Sington<Tool.UIHelper>.Instance().ShowGoodsContextMenu(true, furniture);
                }
            }
            // Returns true whether or not the context menu was shown.
            return true;
        }
        public override void OnRender()
        {
            if (null != m_MoveInst)
            {
                // Only the top-view states get footprint-to-wall distances. In any other state,
                // only objects whose spawn info places them on a wall are measured.
                if (Parent is Game.States.TopViewState || Parent is Game.States.DropCeilingPreviewTopViewState)
                {
                    DrawDistance(m_obj3D);
                }
                else
                {
                    if (m_obj3D.GetSpawnInfo().GetPlaceType() == Game.PlaceType.Wall)
                    {
                        DrawOnWallObjDistance(m_obj3D);
                    }
                }
            }
        }

        protected void DrawDistance(Game.Object3D obj3D)
        {
            // A missing object or root draws nothing and leaves the labels as they were.
            if (obj3D == null || null == obj3D.GetRoot())
            {
                return;
            }
            bool bHitFloor = false;
            Game.HouseManager.Room hitRoom = null;
            Game.HitResult hitResult;
            // The cursor ray only has to land on a floor or area polygon, or on a custom mesh
            // owned by an Area, for bHitFloor to be set.
            if (Game.HitCheck.HSRaycast(Sington<CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hitResult, Game.HitCheck.DefaultCheckedLayers))
            {
                if (hitResult.HitPolyon != null &&
                    (hitResult.HitPolyon.PolyFlag == Game.PolygonFlag.Floor || hitResult.HitPolyon.PolyFlag == Game.PolygonFlag.Area))
                {
                    bHitFloor = true;
                    if (hitResult.HitPolyon.ObjRelated is Game.HouseManager.Area hitArea)
                    {
                        Game.HouseManager.TileArea tileArea = Sington<Game.AreaOpe.AreaOperation>.Instance().GetTile(hitArea);
                        if (tileArea != null)
                        {
                            hitRoom = tileArea.GetOwner<Game.HouseManager.Room>();
                        }
                    }
                    else
                    {
                        hitRoom = hitResult.HitPolyon.ObjRelated as Game.HouseManager.Room;
                    }
                }
                else if (null != hitResult.HitCustomMesh && hitResult.HitCustomMesh.Owner is Game.HouseManager.Area hitArea)
                {
                    bHitFloor = true;
                    Game.HouseManager.TileArea tileArea = Sington<Game.AreaOpe.AreaOperation>.Instance().GetTile(hitArea);
                    if (tileArea != null)
                    {
                        hitRoom = tileArea.GetOwner<Game.HouseManager.Room>();
                    }
                }
            }

            // The room that is measured comes from the object's own position, which replaces any
            // room found by the cursor ray.
            hitRoom = Sington<Game.HouseManager.House>.Instance().GetRoomWithPos(obj3D.GetPosition());

            // If the cursor is off the floor or the object is outside a room that has a Floor, all
            // labels are hidden.
            if (false == bHitFloor || hitRoom == null || hitRoom.GetOwner<Game.HouseManager.Floor>() == null)
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            Game.HouseManager.Floor floor = hitRoom.GetOwner<Game.HouseManager.Floor>();
            // Guides are drawn at the floor's start height plus its height. For example, a start
            // of 3.0 and a height of 2.8 draw them at 5.8.
            float fFloorHeight = floor.GetStartHeight() + floor.GetHeight();
            // Line width is 0.01 times the top-view camera's coefficient, so a coefficient of 5
            // gives 0.05.
            float fOrthographicCoefficient = SingtonWithComponent<SystemManager>.Instance().m_TopViewCamerCtrl.GetOrthographicCoefficient();
            List<Vector2> topPoly2 = obj3D.GetTopPolygon2();
            // The edge and label logic below assumes exactly four footprint corners. Any other
            // count returns before any label is updated.
            if (topPoly2.Count != 4)
            {
                return;
            }

            Vector2[] vDir = new Vector2[4];
            Vector2[] vMidPoint = new Vector2[4];
            for (int i = 0; i < 4; ++i)
            {
                // Edge i runs from corner i to corner i+1, and corner 3 wraps to corner 0. vDir
                // holds the unit normal of each edge. Corners (0,0) and (2,0) give the midpoint
                // (1,0).
                vDir[i] = CGMath.VectorNormal(topPoly2[i] - topPoly2[(i + 1) % 4]).normalized;
                vMidPoint[i] = (topPoly2[i] + topPoly2[(i + 1) % 4]) * 0.5f;

                Vector3 start = CGMath.Vector2ToVector3(topPoly2[i], fFloorHeight);
                Vector3 end = CGMath.Vector2ToVector3(topPoly2[(i + 1) % 4], fFloorHeight);
                GLDraw.DrawThickLine3D(start, end, Color.green, 32, 0.01f * fOrthographicCoefficient);
            }

            // There is one list per footprint edge, collecting the points where that edge's
            // midpoint projects onto a facing wall segment.
            List<Vector2>[] hitList2 = new List<Vector2>[] { new List<Vector2>(), new List<Vector2>(), new List<Vector2>(), new List<Vector2>() };
            PritaDex.OM.GPCWrapper.Polygon roomInnerPoly = hitRoom.GetInnerPolygon();
            for (int i = 0; i < roomInnerPoly.NofContours; ++i)
            {
                // Collinear points within 0.0001 and duplicate points are merged. Contours that
                // end up with fewer than three points cannot form walls and are skipped.
                List<Vector2> oneContour = CGMath.MergeCollinearPoints(roomInnerPoly.GetContour(i).ToList(), 0.0001f);
                CGMath.MergeSamePoints(ref oneContour);
                if (oneContour.Count < 3)
                {
                    continue;
                }

                // Forcing clockwise order makes every contour's normals turn the same way. Hole
                // contours then flip their sign so their normals point the opposite way.
                if (false == CGMath.IsPolygonInClockOrder(oneContour))
                {
                    oneContour.Reverse();
                }
                float fSign = roomInnerPoly.ContourIsHole[i] ? -1 : 1;

                for (int j = 0; j < oneContour.Count; ++j)
                {
                    Vector2 dir = CGMath.VectorNormal(oneContour[(j + 1) % oneContour.Count] - oneContour[j]).normalized * fSign;
                    for (int k = 0; k < 4; ++k)
                    {
                        // A dot product below -0.9999 means the wall normal is within about 0.81
                        // degrees of exactly opposite the edge normal, so the wall runs parallel
                        // to that edge.
                        if (Vector2.Dot(dir, vDir[k]) < -0.9999f)
                        {
                            Segment2D segLine = new Segment2D(oneContour[j], oneContour[(j + 1) % oneContour.Count]);
                            // The edge midpoint is projected onto the wall's line. The result is
                            // kept only if it lies on the wall segment within 0.001, and only if
                            // it lies in the direction vDir[k] points from the midpoint.
                            Vector2 proPoint = CGMath.ProjectPointToLine(segLine.m_vStart, segLine.Direction(), vMidPoint[k]);
                            if (!CGMath.IsPointOnSegment(segLine.m_vStart, segLine.m_vEnd, proPoint, 0.001f))
                            {
                                break;
                            }

                            if (Vector2.Dot((proPoint - vMidPoint[k]).normalized, vDir[k]) <= 0.0001f)
                            {
                                break;
                            }
                            // Every branch ends the k loop, so each wall segment is matched to at
                            // most one footprint edge: the first one it faces.
                            hitList2[k].Add(proPoint);
                            break;
                        }
                    }
                }
            }

            // The position in this array ties edges to labels: edge 0 uses s_lText3D, 1 uses
            // s_rText3D, 2 uses s_bText3D and 3 uses s_fText3D.
            GameObject[] texts = new GameObject[] { s_lText3D, s_rText3D, s_bText3D, s_fText3D };
            for (int i = 0; i < 4; ++i)
            {
                List<Vector2> hitPos = hitList2[i];
                if (hitPos.Count >= 1)
                {
                    // Only the closest candidate wall is measured. Candidates at 1.5 and 0.7 from
                    // the midpoint keep 0.7.
                    int iNearestIndex = 0;
                    float fNearestDis = Vector2.Distance(hitPos[0], vMidPoint[i]);

                    for (int j = 1; j < hitPos.Count; ++j)
                    {
                        float fDis = Vector2.Distance(hitPos[j], vMidPoint[i]);
                        if (fDis < fNearestDis)
                        {
                            fNearestDis = fDis;
                            iNearestIndex = j;
                        }
                    }

                    Vector3 start = CGMath.Vector2ToVector3(vMidPoint[i], fFloorHeight);
                    Vector3 end = CGMath.Vector2ToVector3(hitPos[iNearestIndex], fFloorHeight);
                    texts[i].SetActive(true);
                    // Rotating 90 degrees about X lays the text flat on the horizontal plane. The
                    // label sits halfway along its guide line.
                    texts[i].transform.localEulerAngles = new Vector3(90, 0, 0);
                    texts[i].transform.position = (start + end) * 0.5f;
                    // The distance is formatted to two decimals, so 1.236 displays as 1.24.
                    texts[i].GetComponent<TextMesh>().text = fNearestDis.ToString("f2");
                    GLDraw.DrawThickLine3D(start, end, Color.green, 32, 0.01f * fOrthographicCoefficient);
                }
                else
                {
                    // An edge with no facing wall hides its own label.
                    texts[i].SetActive(false);
                }
            }
        }

        protected void DrawOnWallObjDistance(Game.Object3D obj3D)
        {
            Game.HitResult hitResult;
            Game.HouseManager.Wall hitWallCurrent;
            GameObject fText3DCurrent;
            GameObject lText3DCurrent;
            // The cursor must hit a wall polygon that belongs to a Wall. Otherwise all labels are
            // hidden and nothing is drawn.
            if (Game.HitCheck.HSRaycast(Sington<CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition), out hitResult, Game.HitCheck.BSPCheckedLayers) &&
                hitResult.HitPolyon != null &&
                hitResult.HitPolyon.PolyFlag == Game.PolygonFlag.Wall)
            {
                hitWallCurrent = hitResult.HitPolyon.ObjRelated as Game.HouseManager.Wall;
                if (hitWallCurrent == null)
                {
                    s_fText3D.SetActive(false);
                    s_bText3D.SetActive(false);
                    s_lText3D.SetActive(false);
                    s_rText3D.SetActive(false);
                    return;
                }
            }
            else
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }

            // This freshly created array is replaced by the array GetWallObject3DSidePoint
            // returns.
            Vector3[] obj3DSideCoordList = new Vector3[4];
            Vector3 obj3DPos = obj3D.GetPosition();
            obj3DSideCoordList = GetWallObject3DSidePoint(obj3D, obj3DPos);
            // With a coefficient of 1 the outline keeps a fixed width of 0.01, unlike the top-view
            // path, which scales by the camera coefficient.
            DrawObj3DSideLine(obj3DSideCoordList, coefficient: 1);

            // The hit normal, flattened to 2D, selects which face of the wall supplies the
            // segment. When no segment is returned, the labels are hidden.
            Segment2D hitWallSeg = hitWallCurrent.GetSegment2D(CGMath.Vector3ToVector2(hitResult.HitInfo.normal));
            if (hitWallSeg == null)
            {
                s_fText3D.SetActive(false);
                s_bText3D.SetActive(false);
                s_lText3D.SetActive(false);
                s_rText3D.SetActive(false);
                return;
            }
            // The heights come from the house's current floor, not from the floor the wall belongs
            // to.
            Game.HouseManager.Floor currentFoor = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor();
            Vector3 hitWallSegPosStart = CGMath.Vector2ToVector3(hitWallSeg.m_vStart, currentFoor.GetStartHeight() + currentFoor.GetHeight());
            Vector3 hitWallSegPosEnd = CGMath.Vector2ToVector3(hitWallSeg.m_vEnd, currentFoor.GetStartHeight() + currentFoor.GetHeight());
            Vector3 hitWallSegPosStartFloor = CGMath.Vector2ToVector3(hitWallSeg.m_vStart, currentFoor.GetStartHeight());
            Vector3 hitWallSegPosEndFloor = CGMath.Vector2ToVector3(hitWallSeg.m_vEnd, currentFoor.GetStartHeight());

            // Corners 0 and 1 form the quad's upper edge and corners 2 and 3 its lower edge, so
            // topFrontMiddle is the lower-edge midpoint and topBackMiddle the upper-edge midpoint.
            Vector3 topFrontMiddle = (obj3DSideCoordList[2] + obj3DSideCoordList[3]) * 0.5f;
            Vector3 topBackMiddle = (obj3DSideCoordList[0] + obj3DSideCoordList[1]) * 0.5f;
            Vector3 topLeftMiddle = (obj3DSideCoordList[0] + obj3DSideCoordList[3]) * 0.5f;
            Vector3 topRightMiddle = (obj3DSideCoordList[1] + obj3DSideCoordList[2]) * 0.5f;

            // The lower midpoint is projected onto the wall's floor-level line and the upper
            // midpoint onto its top line. The two side midpoints go onto the vertical lines
            // through the segment's start and end. For a wall on a floor from 0 to 2.8 and an
            // object spanning heights 1.5 to 2.0, the gaps are 1.5 and 0.8.
            Vector3 frontPointToWall = CGMath.ProjectPointToLine(hitWallSegPosStartFloor, hitWallSegPosStartFloor - hitWallSegPosEndFloor, topFrontMiddle);
            Vector3 backPointToWall = CGMath.ProjectPointToLine(hitWallSegPosStart, hitWallSegPosStart - hitWallSegPosEnd, topBackMiddle);
            Vector3 leftPointToWall = CGMath.ProjectPointToLine(hitWallSegPosStartFloor, hitWallSegPosStartFloor - hitWallSegPosStart, topLeftMiddle);
            Vector3 rightPointToWall = CGMath.ProjectPointToLine(hitWallSegPosEndFloor, hitWallSegPosEndFloor - hitWallSegPosEnd, topRightMiddle);

            // These four guides use a fixed width of 0.01.
            GLDraw.DrawThickLine3D(topFrontMiddle, frontPointToWall, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(topBackMiddle, backPointToWall, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(topLeftMiddle, leftPointToWall, Color.green, 32, 0.01f);
            GLDraw.DrawThickLine3D(topRightMiddle, rightPointToWall, Color.green, 32, 0.01f);



            fText3DCurrent = s_fText3D;
            lText3DCurrent = s_lText3D;
            fText3DCurrent.SetActive(true);
            // LookRotation of the negated hit normal turns each label's forward axis into the
            // wall, so every label lies in the same orientation on that wall face.
            fText3DCurrent.transform.rotation = Quaternion.LookRotation(-hitResult.HitInfo.normal);
            // Start plus half the normalized offset times its length is the midpoint of the guide
            // line. The label text is that line's length to two decimals.
            fText3DCurrent.transform.position = topBackMiddle + (backPointToWall - topBackMiddle).normalized * (backPointToWall - topBackMiddle).magnitude * 0.5f;
            fText3DCurrent.GetComponent<TextMesh>().text = (backPointToWall - topBackMiddle).magnitude.ToString("f2");

            // s_bText3D carries the lower-edge gap, while s_fText3D above carries the upper-edge
            // gap.
            s_bText3D.SetActive(true);
            s_bText3D.transform.rotation = Quaternion.LookRotation(-hitResult.HitInfo.normal);
            s_bText3D.transform.position = topFrontMiddle + (frontPointToWall - topFrontMiddle).normalized * (frontPointToWall - topFrontMiddle).magnitude * 0.5f;
            s_bText3D.GetComponent<TextMesh>().text = (frontPointToWall - topFrontMiddle).magnitude.ToString("f2");

            lText3DCurrent.SetActive(true);
            lText3DCurrent.transform.rotation = Quaternion.LookRotation(-hitResult.HitInfo.normal);
            lText3DCurrent.transform.position = topLeftMiddle + (leftPointToWall - topLeftMiddle).normalized * (leftPointToWall - topLeftMiddle).magnitude * 0.5f;
            lText3DCurrent.GetComponent<TextMesh>().text = (leftPointToWall - topLeftMiddle).magnitude.ToString("f2");

            s_rText3D.SetActive(true);
            s_rText3D.transform.rotation = Quaternion.LookRotation(-hitResult.HitInfo.normal);
            s_rText3D.transform.position = topRightMiddle + (rightPointToWall - topRightMiddle).normalized * (rightPointToWall - topRightMiddle).magnitude * 0.5f;
            s_rText3D.GetComponent<TextMesh>().text = (rightPointToWall - topRightMiddle).magnitude.ToString("f2");
        }

        protected void DrawObj3DSideLine(Vector3[] points, float coefficient)
        {
            // Draws the closed outline 0-1-2-3-0, which needs at least four points.
            GLDraw.DrawThickLine3D(points[0], points[1], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[1], points[2], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[2], points[3], Color.green, 32, 0.01f * coefficient);
            GLDraw.DrawThickLine3D(points[3], points[0], Color.green, 32, 0.01f * coefficient);
        }

        /// <summary>
        /// Returns the object's front-face quad in world space. It spans half the scaled width to
        /// each side of obj3DPos, and the scaled height downward. The object faces the viewer, so
        /// corner 0 (left as seen from in front) lies on its local right, the side the wall
        /// segment starts at. For example, width 2, scale 1 and height 1 at the origin give
        /// (1,0,0), (-1,0,0), (-1,-1,0), (1,-1,0).
        /// </summary>
        protected Vector3[] GetWallObject3DSidePoint(Game.Object3D obj3D, Vector3 obj3DPos)
        {
            var obj3DTransform = obj3D.GetRoot().transform;
            var scale = obj3D.GetAbsScale();
            var size = obj3D.GetSpawnInfo().GetSize();
            // The normalize call removes any scale carried by the transform, so the vector's
            // length is exactly half of size.x times scale.x.
            Vector3 obj3DFurnitureDir = obj3DTransform.localToWorldMatrix.MultiplyVector(Vector3.left).normalized * 0.5f * (size.x * scale.x);
            // As above, the length is the full scaled height. It is subtracted from the corners to
            // reach the lower edge.
            Vector3 obj3DUp = obj3DTransform.localToWorldMatrix.MultiplyVector(Vector3.up).normalized * (size.y * scale.y);
            return new Vector3[]{
            obj3DPos - obj3DFurnitureDir,
            obj3DPos + obj3DFurnitureDir,
            obj3DPos + obj3DFurnitureDir - obj3DUp,
            obj3DPos - obj3DFurnitureDir - obj3DUp
            };
        }

        private GameObject Load3DText()
        {
            // Each call creates a separate copy of the prefab. The constructor stores the copy in
            // a static field, so copies are created only while a label is missing.
            GameObject obj = Object.Instantiate(Resources.Load<GameObject>("Prefab/Models/3Dtext"));
            obj.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            obj.transform.localEulerAngles = new Vector3(90, 0, 0);
            // The label starts scaled to 0.03, laid flat and hidden, until a draw method positions
            // and shows it.
            obj.SetActive(false);

            return obj;
        }
    }
}
