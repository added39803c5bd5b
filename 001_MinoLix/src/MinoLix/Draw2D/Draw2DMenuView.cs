/*
 * Runs the small floating menu that follows a selected object in the 2D plan and offers copy,
 * rotate and delete buttons. Each Tick recomputes the menu's screen position from the object's
 * position in meters, and ValidPosition keeps the menu inside the canvas. The object's concrete
 * type (window or door, wall hole, rail, pillar or flue) decides the anchor offset and which
 * operation singleton performs a copy or delete. After a copy or delete, the menu is hidden
 * through UIHelper. Rotation is offered only for single and double doors and runs inside a 2D undo
 * action, and hovering a button reveals its child "Image" unless a window or door operation is in
 * progress.
 */
using System;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Draw2D
{
    public class Draw2DMenuView : ViewPresenter
    {
        [SerializeField] GameObject m_CopyBtn = null;
        [SerializeField] GameObject m_RotationBtn = null;
        [SerializeField] GameObject m_DeleteBtn = null;
        
        LogicObject m_Obj3d;

        /// <summary>
        /// The selected object the menu acts on; while it is null, Tick leaves the menu where it is
        /// and each button only logs.
        /// </summary>
        public LogicObject Obj3d { get { return m_Obj3d; } set { m_Obj3d = value; } }

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_CopyBtn).onClick = ClickCopyBtn;
            UIEventListener.Get(m_RotationBtn).onClick = ClickRotationBtn;
            UIEventListener.Get(m_DeleteBtn).onClick = ClickDeleteBtn;
            UIEventListener.Get(m_CopyBtn).onEnter = OnEnterBtn;
            UIEventListener.Get(m_RotationBtn).onEnter = OnEnterBtn;
            UIEventListener.Get(m_DeleteBtn).onEnter = OnEnterBtn;
            UIEventListener.Get(m_CopyBtn).onExit = OnExitBtn;
            UIEventListener.Get(m_RotationBtn).onExit = OnExitBtn;
            UIEventListener.Get(m_DeleteBtn).onExit = OnExitBtn;
        }

        public override void Tick(float deltaTime)
        {
            if (Obj3d != null)
                SetPosition(GetLogicObjectPos(Obj3d));
        }

        public Vector2 GetLogicObjectPos(LogicObject logObject)
        {
            Draw2DModel model = m_Model.Cast<Draw2DModel>();
            Vector2 vPos = Vector2.zero;

            // Types are tested in this order, and an object matching none of them gets
            // Vector2.zero.
            if (logObject is WinDoorBase)
            {
                Drag2DInfo info = (logObject as WinDoorBase).GetDragInfo();
                ChangePosByDrag2DInfo(ref vPos, model, info);
            }
            else if (logObject is WallHole)
            {
                Drag2DInfo info = (logObject as WallHole).GetDragInfo();
                ChangePosByDrag2DInfo(ref vPos, model, info);
            }
            else if (logObject is Pillar)
            {
                Pillar pillar = logObject as Pillar;
                vPos = pillar.Get2DPos();
                vPos = MeterToScreen(vPos);
                // For pillars and flues the anchor is the object's 2D position in screen pixels,
                // moved by minus the on-screen width of its quad in x and by 1.1 times its height
                // in y, both taken from vertices 0 and 2.
                var quad2DInfo = Sington<PillarOperation>.Instance().GetQuad2DSize(pillar.GetSpawnInfo().GetRealSize().z, pillar.GetSpawnInfo().GetRealSize().x);
                Vector2 v2D1 = MeterToScreen(quad2DInfo[0]);
                Vector2 v2D3 = MeterToScreen(quad2DInfo[2]);
                Vector2 v2DVec = new Vector2(Math.Abs(v2D1.x - v2D3.x), Math.Abs(v2D1.y - v2D3.y));
                vPos = new Vector2(vPos.x - v2DVec.x, vPos.y + v2DVec.y * 1.1f);
            }
            else if (logObject is Rail)
            {
                Drag2DInfo info = (logObject as Rail).GetDragInfo();
                ChangePosByDrag2DInfo(ref vPos, model, info);
            }
            else if (logObject is Flue)
            {
                Flue flue = logObject as Flue;
                vPos = flue.Get2DPos();
                vPos = MeterToScreen(vPos);
                var quad2DInfo = Sington<FlueOperation>.Instance().GetQuad2DSize(flue.GetSize(), flue.GetAngle());
                Vector2 v2D1 = MeterToScreen(quad2DInfo[0]);
                Vector2 v2D3 = MeterToScreen(quad2DInfo[2]);
                Vector2 v2DVec = new Vector2(Math.Abs(v2D1.x - v2D3.x), Math.Abs(v2D1.y - v2D3.y));
                vPos = new Vector2(vPos.x - v2DVec.x, vPos.y + v2DVec.y * 1.1f);
            }
            return vPos;
        }

        void ChangePosByDrag2DInfo(ref Vector2 pos, Draw2DModel model, Drag2DInfo info)
        {
            pos = info.GetvPos();
            pos = MeterToScreen(pos);
            Quad2D quad = info.GetDrawQuad();
            // Vertices 0 and 2 are used as opposite corners, so their absolute differences give
            // the quad's on-screen width and height.
            Vector2 in2DVec1 = MeterToScreen(quad.m_Vertices[0]);
            Vector2 in2DVec3 = MeterToScreen(quad.m_Vertices[2]);
            Vector2 in2DVec = new Vector2(Math.Abs(in2DVec1.x - in2DVec3.x), Math.Abs(in2DVec1.y - in2DVec3.y));
            // When one side is longer by more than 0.01 pixels, only that side is scaled by 0.6,
            // and near-square quads keep both sides. For example, extents (100, 20) become (60,
            // 20), and a position at (500, 300) yields (440, 320).
            if (in2DVec.x - in2DVec.y > 0.01f)
            {
                in2DVec.x *= 0.6f;
            }
            else if (in2DVec.y - in2DVec.x > 0.01f)
            {
                in2DVec.y *= 0.6f;
            }
            pos = new Vector2(pos.x - in2DVec.x, pos.y + in2DVec.y);
        }

        protected override Vector2 ValidPosition(Vector2 vPos)
        {
            Vector2 vSize = GetSize();
            Vector2 vMax = CanvasSize();
            // Clamping against the canvas size minus the menu size keeps the whole menu on screen;
            // a menu 100 wide on a canvas 1920 wide gets x limited to 0 through 1820.
            vPos.x = Mathf.Clamp(vPos.x, 0, vMax.x - vSize.x);
            vPos.y = Mathf.Clamp(vPos.y, 0, vMax.y - vSize.y);
            return vPos;
        }

        protected override void OnShow()
        {
            base.OnShow();
            InitUI();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Hiding turns off the hover images of all three buttons, so none is still shown when
            // the menu next appears.
            OnExitBtn(m_DeleteBtn);
            OnExitBtn(m_RotationBtn);
            OnExitBtn(m_CopyBtn);
        }

        public void InitUI()
        {
            // Without the transform nothing changes here, not even the rotation button's
            // visibility.
            if (m_objTransform != null)
            {
                WinDoorBase wdBase = Obj3d as WinDoorBase;
                // The rotation button is shown only for doors that IsRotateWindoor accepts, and
                // the menu width grows from 76 to 106 when it is shown.
                if (wdBase == null || !IsRotateWindoor(wdBase))
                {
                    m_RotationBtn.SetActive(false);
                    m_objTransform.sizeDelta = new Vector2(76, 34);
                }
                else
                {
                    m_RotationBtn.SetActive(true);
                    m_objTransform.sizeDelta = new Vector2(106, 34);
                }
            }
        }

        bool IsRotateWindoor(WinDoorBase windoor)
        {
            Drag2DInfo info = windoor.GetDragInfo();
            bool resutl = false;
            // Only SingleDoor and DoubleDoor return true; the other listed types and any unlisted
            // type keep the default false.
            switch (info.m_eType)
            {
                case DragType.SingleDoor: resutl = true; break;
                case DragType.DoubleDoor: resutl = true; break;
                case DragType.MoveableDoor: resutl = false; break;
                case DragType.NormalWindow: resutl = false; break;
                case DragType.FrenchWindow: resutl = false; break;
                case DragType.BayWindow: resutl = false; break;
            }
            return resutl;
        }

        Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            Draw2DModel model = m_Model.Cast<Draw2DModel>();

            // Converts plan meters to screen pixels by flipping y, scaling by pixels per meter,
            // then adding the pixel origin. With 50 pixels per meter and origin (100, 400), the
            // point (2, 3) becomes (2, -3), then (100, -150), then (200, 250).
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= model.GetPixelPerMeter();
            return ptInOpLayer + model.GetPixelOrigin();
        }

        void ClickCopyBtn(GameObject obj)
        {
            if (Obj3d != null)
            {
                OnCopy(Obj3d);
            }
            else
            {
                Debug.Log("Draw2DMenuView Obj3d is null");
            }
        }

        void ClickRotationBtn(GameObject obj)
        {
            if (Obj3d != null)
            {
                OnRotation(Obj3d);
            }
            else
            {
                Debug.Log("Draw2DMenuView Obj3d is null");
            }
        }

        void ClickDeleteBtn(GameObject obj)
        {
            if (Obj3d != null)
            {
                OnDelete(Obj3d);
            }
            else
            {
                Debug.Log("Draw2DMenuView Obj3d is null");
            }
        }

        void OnCopy(LogicObject obj3d)
        {
            if (obj3d is WinDoorBase)
            {
                WinDoorBase windoor = obj3d as WinDoorBase;
                Sington<WinDoorOperation>.Instance().BeginCopyWindoor(windoor);
            }
            else if (obj3d is WallHole)
            {
                WallHole wallhole = obj3d as WallHole;
                Drag2DInfo info = wallhole?.GetDragInfo();
                // Before copying, the wall hole's convex flag or the rail's upper wall height is
                // written into the drag info, and the floor is found through the owning wall.
                info.m_bConvex = wallhole.IsConvex();
                Floor floor = wallhole.GetOwner<Wall>().GetOwner<Floor>();
                Sington<WinDoorOperation>.Instance().BeginCopyDraggableItem(info, floor);
            }
            else if (obj3d is Rail)
            {
                Rail rail = obj3d as Rail;
                Drag2DInfo info = rail?.GetDragInfo();
                Floor floor = rail.GetOwner<Wall>().GetOwner<Floor>();
                info.m_upWallHeight = rail.GetUpWallHeight();
                Sington<WinDoorOperation>.Instance().BeginCopyDraggableItem(info, floor);
            }
            else if (obj3d is Pillar)
            {
                Pillar pillar = obj3d as Pillar;
                Sington<PillarOperation>.Instance().BeginCopy(pillar.Get2DPos(), pillar);
            }
            else if (obj3d is Flue)
            {
                Flue flue = obj3d as Flue;
                Sington<FlueOperation>.Instance().BeginCopy(flue.Get2DPos(), flue);
            }
            // The menu is hidden after every copy, including when the object matched none of the
            // types.
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, obj3d);
        }

        void OnRotation(LogicObject obj3d)
        {
            WinDoorBase windoor = obj3d as WinDoorBase;
            if (windoor != null)
            {
                // Wrapping QuickRotate in DoAction records the rotation as a
                // Draggable2DItemDragAction step in the 2D action manager.
                DoAction<Draggable2DItemDragAction>(() => 
                {
                    windoor.QuickRotate();
                });
            }
            else
            {
                Debug.Log("Draw2DMenuView windoor is null");
            }
        }

        void OnDelete(LogicObject obj3d)
        {
            if (obj3d is WinDoorBase)
            {
                WinDoorBase windoor = obj3d as WinDoorBase;
                // Each deletion first removes the object through its operation singleton and then
                // records the matching delete action; the menu is hidden afterwards whatever the
                // type.
                Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(windoor);
                Draggable2DItemDeleteAction.DoAction(windoor);
            }
            else if (obj3d is WallHole)
            {
                WallHole wallhole = obj3d as WallHole;
                Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(wallhole);
                Draggable2DItemDeleteAction.DoAction(wallhole);
            }
            else if (obj3d is Rail)
            {
                Rail rail = obj3d as Rail;
                Sington<WinDoorOperation>.Instance().DeleteDragItemAndHideEditView(rail);
                Draggable2DItemDeleteAction.DoAction(rail);
            }
            else if (obj3d is Pillar)
            {
                Pillar pillar = obj3d as Pillar;
                Sington<PillarOperation>.Instance().DeletePillar(pillar);
                PillarDeleteAction.DoAction(pillar);
            }
            else if (obj3d is Flue)
            {
                Flue flue = obj3d as Flue;
                Sington<FlueOperation>.Instance().DeleteFlue(flue);
                FlueDeleteAction.DoAction(flue);
            }
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, obj3d);
        }

        /// <summary>
        /// Runs the action between BeginAction and EndAction. Both read Obj3d, so it must be
        /// non-null, which OnRotation's check ensures.
        /// </summary>
        void DoAction<T>(Action action) where T : ActionBase, new()
        {
            BeginAction<T>();
            action();
            EndAction();
        }

        void BeginAction<T>() where T : ActionBase, new()
        {
            // The WinDoorEditView observer is detached from the object for the duration of the
            // action and re-attached in EndAction.
            Obj3d.RemoveObserver(Sington<UIController>.Instance().GetView<WinDoorEditView>());
            ActionManager.Get(ActionType.AMT_2D).Begin<T>(Obj3d);
        }

        void EndAction()
        {
            // End receives Draw2DView's UpdateUndoRedo as its callback.
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            Obj3d.AddObserver(Sington<UIController>.Instance().GetView<WinDoorEditView>());
        }

        void OnEnterBtn(GameObject obj)
        {
            // Hover feedback is suppressed while a window or door operation is running, whereas
            // leaving a button always hides the image.
            if (Sington<WinDoorOperation>.Instance().IsOperating())
            {
                return;
            }
            Transform transform01 = obj.transform.Find("Image");
            if (transform01 != null)
            {
                transform01.gameObject.SetActive(true);
            }
        }

        void OnExitBtn(GameObject obj)
        {
            Transform transform01 = obj.transform.Find("Image");
            if (transform01 != null)
            {
                transform01.gameObject.SetActive(false);
            }
        }
    }
}
