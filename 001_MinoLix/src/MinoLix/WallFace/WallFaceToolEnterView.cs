/*
 * Lets the user pick a straight wall in the 3D view and builds a WallFaceData for the full room
 * edge that wall lies on. It outlines that face every frame and enables a button that starts the
 * wall-face edit state. A mouse click raycasts the scene, then InitWallFaceData finds the matching
 * room edge. InitWallFaceDrawDatas then gathers every wall of that room lying on the edge,
 * together with its openings, into blocks and holes. The selection is kept across clicks that miss
 * and is cleared when the view hides; the exit button returns to the state given to SetPreState,
 * or to roaming.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Game.HouseManager;
using UnityEngine.UI;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.MainBar;
using MinoLix.WallFace;
using MinoLix.Game.RightMenu;
using System;
using MinoLix.Game;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using MinoLix.HUD;

namespace MinoLix.WallFace
{
    public class WallFaceToolEnterView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_EnterBtn;
        [SerializeField]
        private GameObject m_ExitBtn;

        /// <summary>
        /// Set from outside through SetPreState; if it is null, the exit button falls back to
        /// RoamState.
        /// </summary>
        private BaseState m_PreState = null;
        /// <summary>
        /// Blue, partly transparent colour used to outline the selected face.
        /// </summary>
        private Color m_colWallSelected = new Color32(0, 122, 204, 200);

        /// <summary>
        /// Current selection: null until a click on a straight wall matches a room edge, and reset
        /// to null in OnHide.
        /// </summary>
        private WallFaceData m_WallFaceData = null;

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_EnterBtn).onClick = ((GameObject obj) => OnClickEnterBtn(obj));
            UIEventListener.Get(m_ExitBtn).onClick = ((GameObject obj) => OnClickExitBtn(obj));
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The enter button starts disabled each time the view opens and is enabled only after
            // a selection exists.
            DisableEnterBtn();
        }

        protected override void OnHide()
        {
            base.OnHide();
            m_WallFaceData = null;
            // Also drops the copy source held by the shared WallFaceOperation, so it does not
            // outlive this view.
            Sington<WallFaceOperation>.Instance().WallFaceDataCopyBase = null;
        }

        public override void OnRender()
        {
            DrawSelectedWallFace();
        }

        private void DrawSelectedWallFace()
        {
            if (m_WallFaceData != null)
            {
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                Vector2 vStart = m_WallFaceData.Seg2D.m_vStart;
                Vector2 vEnd = m_WallFaceData.Seg2D.m_vEnd;
                // The bottom corners sit at the floor's start height and the top corners at the
                // face's Height value; the five points trace a closed rectangle that ends back at
                // vStartD.
                Vector3 vStartD = CGMath.Vector2ToVector3(vStart, floor.GetStartHeight());
                Vector3 vEndD = CGMath.Vector2ToVector3(vEnd, floor.GetStartHeight());
                float heightD = m_WallFaceData.Height;
                Vector3 vStartU = CGMath.Vector2ToVector3(vStart, heightD);
                Vector3 vEndU = CGMath.Vector2ToVector3(vEnd, heightD);
                GLDraw.DrawThickLine3Ds(new Vector3[] { vStartD, vEndD, vEndU, vStartU, vStartD }, m_colWallSelected, 32u, 0.03f);
            }
        }

        private void OnClickEnterBtn(GameObject obj)
        {
            if (m_WallFaceData != null)
            {
                // The selected data is handed to the operation singleton before the state switch,
                // so the edit state starts with it already set.
                WallFaceOperation.Instance().InitWallFaceData(m_WallFaceData);
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.WallFaceEditState));
            }
        }

        private void OnClickExitBtn(GameObject obj)
        {
            GotoPreState();
            // Passes true to the main bar so that its buttons are usable again after leaving this
            // tool.
            UIController.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(true);
        }

        public override bool OnLButtonDown(Vector3 pos)
        {
            HitResult hr;
            var myRay = CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            // Only a hit on a polygon flagged as a wall and owned by a Wall counts; any other hit
            // leaves the earlier selection as it was.
            if (HitCheck.HSRaycast(myRay, out hr, HitCheck.BSPCheckedLayers))
            {
                if (hr.HitPolyon.ObjRelated is Wall && hr.HitPolyon.PolyFlag == PolygonFlag.Wall)
                {
                    var wall = hr.HitPolyon.ObjRelated as Wall;
                    var seg = wall.GetSegment();
                    // Curved or segment-less walls are refused with a message, and the method
                    // returns at once without touching the enter button.
                    if (seg == null || seg.StructType == SegmentStructType.Curver)
                    {
                        UIHelper.Instance().LogMessage("弧墙暂不可编辑.", MessageColor.Black);
                        return false;
                    }
                    InitWallFaceData(wall, hr.HitInfo.normal);
                }
            }

            // This check runs after the hit test, so a miss still enables the button when an
            // earlier selection exists.
            if (m_WallFaceData != null)
            {
                EnableEnterBtn();
            }

            // Every path returns false, whatever the click hit.
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            HitResult hr;
            var myRay = CameraManager.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if (HitCheck.HSRaycast(myRay, out hr, HitCheck.BSPCheckedLayers))
            {
                if (hr.HitPolyon.ObjRelated is Wall && hr.HitPolyon.PolyFlag == PolygonFlag.Wall)
                {
                    var wall = hr.HitPolyon.ObjRelated as Wall;
                    var seg = wall.GetSegment();
                    if (seg == null || seg.StructType == SegmentStructType.Curver)
                    {
                        UIHelper.Instance().LogMessage("弧墙暂不可编辑.", MessageColor.Black);
                        return false;
                    }
                    // InitWallFaceData either replaces m_WallFaceData with a new object or leaves
                    // it untouched. The reference comparison therefore opens the menu only when a
                    // new face was built.
                    var prevData = m_WallFaceData;
                    InitWallFaceData(wall, hr.HitInfo.normal);
                    if (m_WallFaceData != prevData)
                    {
                        ShowWallFaceRightMenu();
                    }
                }
            }

            if (m_WallFaceData != null)
            {
                EnableEnterBtn();
            }

            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            return false;
        }

        private void InitWallFaceData(Wall wall, Vector3 vNormal)
        {
            // The hit normal chooses which side of the wall the 2D segment is taken from.
            var seg2D = wall.GetSegment2D(CGMath.Vector3ToVector2(vNormal));

            var room = wall.GetFaceOwner(vNormal);
            // With no owning room, or a room without inner points, nothing changes and the
            // previous selection stays.
            if (room != null)
            {
                // 取得房间的外墙线
                var points = room.GetInnerPoints();
                if (points.Count <= 0)
                {
                    return;
                }

                // 合并共线点
                points = CGMath.MergeCollinearPoints(points);
                // 将最后一个连接到第一个点(构造一个连续的线段)
                points.Add(points[0]);

                // 判断目标墙体是否在房间外墙线上
                for (int i = 0; i < points.Count - 1; i++)
                {
                    var start = points[i];
                    var end = points[i + 1];

                    // The midpoint of the wall segment must lie within 0.003 of a room edge. The
                    // whole edge then replaces the wall segment, so a face spanning several walls
                    // is handled as one.
                    if (CGMath.IsPointOnSegmentByDistance(start, end, seg2D.GetCenter(), 0.003f))
                    {
                        seg2D = new Segment2D(start, end);
                        InitWallFaceDrawDatas(room, seg2D, vNormal);
                        break;
                    }
                }
            }
        }

        private void InitWallFaceDrawDatas(Room room, Segment2D seg, Vector3 vNormal)
        {
            // Without an owning floor nothing is built and the selection is unchanged.
            var floor = room.GetOwner<Floor>();
            if (floor != null)
            {
                List<WallFaceBlockData> listBlocks = new List<WallFaceBlockData>();
                List<WallFaceHoleData> listHoles = new List<WallFaceHoleData>();
                var walls = room.GetWalls();
                for (int i = 0; i < walls.Count; ++i)
                {
                    var wall = walls[i];
                    var seg2d = wall.GetSegment2D(CGMath.Vector3ToVector2(vNormal));
                    if (seg2d != null && CGMath.IsSegmentOnSegmentByDistance(seg2d, seg))
                    {
                        // A wall segment whose direction differs from the edge is reversed, so
                        // every block runs the same way as the face segment.
                        if (!CGMath.IsZeroVector2(seg.Direction() - seg2d.Direction()))
                        {
                            seg2d = new Segment2D(seg2d.m_vEnd, seg2d.m_vStart);
                        }

                        // Each wall on the edge becomes one block, using its face info on the
                        // normal's side and its own height; its openings are collected alongside
                        // it.
                        var blockData = new WallFaceBlockData(seg2d, wall.GetFaceInfo(vNormal), wall.GetHeight());
                        listBlocks.Add(blockData);

                        var holds = InitHoleDatas(floor, wall);
                        listHoles.AddRange(holds);
                    }
                }

                // If no wall matched the edge, m_WallFaceData keeps its previous value.
                if (listBlocks.Count > 0)
                {
                    m_WallFaceData = new WallFaceData(room, listBlocks, seg);
                    // The holes are assigned before the three follow-up calls run on the new data.
                    m_WallFaceData.HoleDatas = listHoles;
                    m_WallFaceData.UpdateSkirtinglineHoleData();
                    m_WallFaceData.InitAllPolygon();
                    m_WallFaceData.InitAreaGroup();
                }
            }
        }

        private List<WallFaceHoleData> InitHoleDatas(Floor floor, Wall wall)
        {
            List<WallFaceHoleData> dataes = new List<WallFaceHoleData>();

            // Windows and doors, wall holes and rails attached to this wall all become holes;
            // entries without brush data are skipped.
            var winDoors = floor.GetWinDoors(wall);
            var wallHoles = floor.GetWallHoles(wall);
            var rails = floor.GetRails(wall);

            for (int i = 0; i < winDoors.Count; ++i)
            {
                var brush = winDoors[i].GetBrushData();
                if (brush != null)
                {
                    var faceHoleData = GetWallFaceHoleData(brush);
                    dataes.Add(faceHoleData);
                }
            }

            for (int i = 0; i < wallHoles.Count; ++i)
            {
                var brush = wallHoles[i].GetBrushData();
                if (brush != null)
                {
                    var faceHoleData = GetWallFaceHoleData(brush);
                    dataes.Add(faceHoleData);
                }
            }

            for (int i = 0; i < rails.Count; ++i)
            {
                var brush = rails[i].GetBrushData();
                if (brush != null)
                {
                    var faceHoleData = GetWallFaceHoleData(brush);
                    dataes.Add(faceHoleData);
                }
            }

            return dataes;
        }

        /// <summary>
        /// Needs at least four face points. The hole's span runs from point 0 to point 3, its
        /// bottom is point 0's y, and its height is point 1's y minus point 0's; for example, 0.9
        /// and 2.1 give a height of 1.2.
        /// </summary>
        private WallFaceHoleData GetWallFaceHoleData(BrushData brush)
        {
            var points = brush.m_FacePoints;
            List<Vector2> points2D = new List<Vector2>();
            for (int j = 0; j < points.Count; j++)
            {
                points2D.Add(CGMath.Vector3ToVector2(points[j]));
            }

            Segment2D segment2d = new Segment2D(points2D[0], points2D[3]);
            return new WallFaceHoleData(segment2d, points[0].y, points[1].y - points[0].y);
        }

        // 退出到当前状态的前一状态
        private void GotoPreState()
        {
            if (m_PreState != null)
            {
                Sington<StateMgr>.Instance().GotoStateAsync(m_PreState.GetType());
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(Game.States.RoamState));
            }
        }

        private void EnableEnterBtn()
        {
            // Changes only whether the button can be clicked; its visibility stays the same.
            m_EnterBtn.GetComponent<Button>().interactable = true;
        }

        private void DisableEnterBtn()
        {
            m_EnterBtn.GetComponent<Button>().interactable = false;
        }

        public void SetPreState(BaseState state)
        {
            m_PreState = state;
        }

        private void ShowWallFaceRightMenu()
        {
            if (m_WallFaceData != null)
            {
                RightMenuParamter p = new RightMenuParamter();
                p.userData = m_WallFaceData;
                RightMenuImplement.Instance().ShowMenu(ERightContentType.WallFace, p, "墙面");
            }
        }
    }
}
