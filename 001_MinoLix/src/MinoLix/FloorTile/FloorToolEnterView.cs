/*
 * Lets the user pick a room for floor-tile editing. A left click raycasts into the scene and
 * resolves the hit to a Room, either directly or through the owner of a clicked Area's tile, and
 * keeps it in m_SelectedRoom. OnRender outlines that room every frame, and a right-button release
 * clears it. The enter button stores the room on the FloorTileEditView model and then switches to
 * FloorTileEditState. The exit button returns to the state given to SetPreState, or to RoamState
 * if none was set, and calls the main bar's DisableBtnOrActiveBtn with true.
 */
using System.Linq;
using MinoLix.CameraMgr;
using MinoLix.Game;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.MainBar;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.FloorTile
{
	public class FloorToolEnterView : ViewPresenter
    {
        #region Variables
        /// <summary>
        /// Enter and exit buttons, wired in PostInit; the enter button must carry a Button
        /// component because EnableEnterBtn and DisableEnterBtn look it up on every call.
        /// </summary>
        [SerializeField] private GameObject m_EnterBtn;
        [SerializeField] private GameObject m_ExitBtn;

        /// <summary>
        /// State to return to on exit, set from outside through SetPreState; while null, exit falls
        /// back to RoamState.
        /// </summary>
        private BaseState m_PreState;

        /// <summary>
        /// Translucent blue (alpha 200 of 255) used for the selected-room outline.
        /// </summary>
        private Color m_colRoomSelected = new Color32(0, 122, 204, 200);

        /// <summary>
        /// Set by a left click, cleared by a right-button release and by OnHide; while null, the
        /// enter button does nothing and nothing is drawn.
        /// </summary>
        private Room m_SelectedRoom;
        #endregion

        #region Unity Methods
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_EnterBtn).onClick = OnClickEnterBtn;
            UIEventListener.Get(m_ExitBtn).onClick = OnClickExitBtn;
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Each showing starts with enter disabled until a room is picked again; the selection
            // itself was already dropped in OnHide.
            DisableEnterBtn();
        }

        protected override void OnHide()
        {
            base.OnHide();

            m_SelectedRoom = null;
        }

        void OnClickEnterBtn(GameObject obj)
        {
            if (m_SelectedRoom != null)
            {
                // The room is written into the edit view's model before the state change is
                // requested.
                var model = Sington<UIController>.Instance().GetView<FloorTileEditView>().GetModel() as FloorTileEditModel;
                model.SelectedRoom = m_SelectedRoom;
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(FloorTileEditState), null);
            }
        }

        void OnClickExitBtn(GameObject obj)
        {
            GotoPreState();
            Sington<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(true);
        }

        public override void OnRender()
        {
            DrawSelectedRoom();
        }

        /// <summary>
        /// Hit resolution order: a polygon hit is checked first (an Area maps to the Room owning
        /// its tile, a Room is taken as is), otherwise a custom mesh owned by an Area is used. A
        /// hit that resolves to no room leaves the previous selection in place.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            var ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            HitResult hitResult;
            if (HitCheck.HSRaycast(ray, out hitResult, HitCheck.DefaultCheckedLayers))
            {
                if (hitResult.HitPolyon != null)
                {
                    if (hitResult.HitPolyon.ObjRelated is Area)
                    {
                        Area area = hitResult.HitPolyon.ObjRelated as Area;
                        TileArea tile = Sington<AreaOperation>.Instance().GetTile(area);
                        if (tile != null)
                        {
                            m_SelectedRoom = tile.GetOwner<Room>();
                        }
                    }
                    else if (hitResult.HitPolyon.ObjRelated is Room)
                    {
                        m_SelectedRoom = hitResult.HitPolyon.ObjRelated as Room;
                    }
                }
                else if (hitResult.HitCustomMesh != null && hitResult.HitCustomMesh.Owner is Area)
                {
                    TileArea tile = Sington<AreaOperation>.Instance().GetTile(hitResult.HitCustomMesh.Owner as Area);
                    if (tile != null)
                    {
                        m_SelectedRoom = tile.GetOwner<Room>();
                    }
                }
                // Enables enter whenever a selection exists, including one kept from an earlier
                // click when this hit resolved to nothing.
                if (m_SelectedRoom != null)
                {
                    EnableEnterBtn();
                }
            }
            // Returns true for every click, whether or not anything was hit.
            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return true;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            // Right release is the deselect gesture; the button goes back to non-interactable.
            m_SelectedRoom = null;
            DisableEnterBtn();
            return true;
        }
        #endregion

        /// <summary>
        /// 返回至原先工具
        /// </summary>
        private void GotoPreState()
        {
            // Only the type of the stored state is used, so a fresh transition to that state type
            // is requested rather than resuming the stored instance.
            if (m_PreState != null)
            {
                Sington<StateMgr>.Instance().GotoStateAsync(m_PreState.GetType(), null);
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(RoamState), null);
            }
        }

        /// <summary>
        /// 开启enterbtn
        /// </summary>
        private void EnableEnterBtn()
        {
            m_EnterBtn.GetComponent<Button>().interactable = true;
        }

        /// <summary>
        /// 关闭enterbtn
        /// </summary>
        private void DisableEnterBtn()
        {
            m_EnterBtn.GetComponent<Button>().interactable = false;
        }

        /// <summary>
        /// 绘制当前选中的房间
        /// </summary>
        private void DrawSelectedRoom()
        {
            // For each contour of the room's inner polygon, collinear points are merged (tolerance
            // 0.0001), lifted to 3D at height 9, and closed by repeating the first vertex; for
            // example, 4 corners become 5 vertices so the last edge is drawn too.
            if (m_SelectedRoom != null)
            {
                float floatheight = 9f;

                var polygon = m_SelectedRoom.GetInnerPolygon();
                for (int i = 0; i < polygon.NofContours; i++)
                {
                    var points = CGMath.MergeCollinearPoints(polygon.GetContour(i).ToList(), 0.0001f).ToArray();
                    var vertices = new Vector3[points.Length + 1];
                    for (int j = 0; j < points.Length; j++)
                        vertices[j] = CGMath.Vector2ToVector3(points[j], floatheight);
                    vertices[vertices.Length - 1] = vertices[0];
                    GLDraw.DrawThickLine3Ds(vertices, m_colRoomSelected, 32, 0.05f);
                } 
            }
        }

        /// <summary>
        /// 设置前序工具
        /// </summary>
        /// <param name="state"></param>
        public void SetPreState(BaseState state)
        {
            // Stored only; read when the exit button is clicked.
            m_PreState = state;
        }
    }
}
