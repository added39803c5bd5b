/*
 * Builds the right-click menu for a CupboardItem passed as userData. Show sets which entries are
 * visible from three things: the cupboard's place type, whether the cupboard edit view holds an
 * animated cupboard, and the current state. Move and scale attach the shared Axis3D gizmo. It goes
 * on the group's main item when the cupboard belongs to a group, or on the cupboard itself only in
 * NewCupboardEditState. Delete runs an undoable action through the cupboard ActionManager. It then
 * resets the state's right-menu flag, hides the gizmo and marks the house dirty.
 */
using MinoLix.Game.Main;
using MinoLix.Game.States;
using MinoLix.Actions;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Shell.Log;
using MinoLix.DatabaseTableObj;
using MinoLix.CupboardTool;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// Right-click menu for a cupboard. Move, scale and delete show only in the two cupboard edit
    /// states. Open and close show only for a cupboard that is neither wall-placed nor unplaced (PlaceType.Invalid),
    /// and only while the cupboard edit view has an animated cupboard.
    /// </summary>
    class CupboardOpenCloseMenu : RightMenuContent
    {
        /// <summary>
        /// Handles kept so Show can toggle each entry's game object; the constructor creates them
        /// once and every later popup reuses them.
        /// </summary>
        private RightMenuItem m_MoveMenuItem;
        private RightMenuItem m_ScaleMenuItem;
        private RightMenuItem m_DeleteMenuItem;
        private RightMenuItem m_OpenMenuItem;       // 打开
        private RightMenuItem m_CloseMenuItem;      // 关闭

        public CupboardOpenCloseMenu()
        {
            m_MoveMenuItem = AddItem(null, "移动", OnMove);
            m_ScaleMenuItem = AddItem(null, "缩放", OnScale);
            m_DeleteMenuItem = AddItem(null, "删除", OnDelete);
            m_OpenMenuItem = AddItem(null,"打开", OnOpen);
            m_CloseMenuItem = AddItem(null,"关闭",OnClose);
        }

        public override void Show(RightMenuParamter data)
        {
            // The base call runs first, so the SetActive calls below are applied after anything
            // the base does to these items.
            base.Show(data);
            // userData is expected to be a CupboardItem; its spawn info's place type decides
            // whether the door items appear.
            CupboardItem cpItem = data.userData as CupboardItem;
            // The door items depend on the edit view's animated cupboard because OnOpen and
            // OnClose call the view, not the clicked item.
            bool isAnimateCupboard = Sington<UIController>.Instance().GetView<CupboardEditView>().GetAnimateCupboard() != null;
            if (cpItem.GetSpawnInfo().GetPlaceType() == PlaceType.Wall || cpItem.GetSpawnInfo().GetPlaceType() == PlaceType.Invalid || isAnimateCupboard == false)
            {
                m_OpenMenuItem.GetItemObj().SetActive(false);
                m_CloseMenuItem.GetItemObj().SetActive(false);
            }
            else
            {
                m_OpenMenuItem.GetItemObj().SetActive(true);
                m_CloseMenuItem.GetItemObj().SetActive(true);
            }

            // Move, scale and delete depend only on the current state, independently of the door
            // check above.
            BaseState baseState = Sington<StateMgr>.Instance().GetCurState();
            if (baseState is CupboardEditState || baseState is NewCupboardEditState)
            {
                m_MoveMenuItem.GetItemObj().SetActive(true);
                m_ScaleMenuItem.GetItemObj().SetActive(true);
                m_DeleteMenuItem.GetItemObj().SetActive(true);
            }
            else
            {
                m_MoveMenuItem.GetItemObj().SetActive(false);
                m_ScaleMenuItem.GetItemObj().SetActive(false);
                m_DeleteMenuItem.GetItemObj().SetActive(false);
            }
        }

        /// <summary>
        /// The data argument is ignored: the door action goes to CupboardEditView, whatever
        /// cupboard it currently animates.
        /// </summary>
        private void OnOpen(RightMenuParamter data)
        {
            CupboardEditView cpView = Sington<UIController>.Instance().GetView<CupboardEditView>();

            cpView.OpenDoor();
        }

        private void OnClose(RightMenuParamter data)
        {
            CupboardEditView cpView = Sington<UIController>.Instance().GetView<CupboardEditView>();


            cpView.CloseDoor();
        }


        /// <summary>
        /// Example: a grouped cupboard gets the move gizmo on group.MainItem in either edit state.
        /// An ungrouped one gets it only in NewCupboardEditState, and in CupboardEditState nothing
        /// happens.
        /// </summary>
        private void OnMove(RightMenuParamter data)
        {
            CupboardItem itemView = data.userData as CupboardItem;
            Group groupByObj = itemView.BelongGroup;
            BaseState baseState = Sington<StateMgr>.Instance().GetCurState();
            if (itemView != null)
            {
                if (groupByObj != null)
                {
                    Sington<Axis3D>.Instance().ShowAxis(groupByObj.MainItem, Axis3D.EAxisType.AT_Move);
                }
                else if (baseState is NewCupboardEditState)
                {
                    Sington<Axis3D>.Instance().ShowAxis(itemView,Axis3D.EAxisType.AT_Move);
                }
            }
        }

        /// <summary>
        /// Same dispatch as OnMove, but it shows the scale gizmo instead of the move gizmo.
        /// </summary>
        private void OnScale(RightMenuParamter data)
        {
            CupboardItem itemView = data.userData as CupboardItem;
            Group groupByObj = itemView.BelongGroup;
            BaseState baseState = Sington<StateMgr>.Instance().GetCurState();
            if (itemView != null)
            {
                if (groupByObj != null)
                {
                    Sington<Axis3D>.Instance().ShowAxis(groupByObj.MainItem, Axis3D.EAxisType.AT_Scale);
                }
                else if (baseState is NewCupboardEditState)
                {
                    Sington<Axis3D>.Instance().ShowAxis(itemView, Axis3D.EAxisType.AT_Scale);
                }
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            CupboardItem cpItem = data.userData as CupboardItem;
            // The item is deselected before any delete action is started.
            cpItem.SelectMe(false);
            Group groupByObj = cpItem.BelongGroup;
            BaseState baseState = Sington<StateMgr>.Instance().GetCurState();
            if (cpItem != null)
            {
                // A grouped cupboard is removed as a whole group via GroupDeleteAction. Begin and
                // End bracket one undoable action, and End receives the main view's UpdateUndoRedo
                // callback.
                if (groupByObj != null)
                {
                    ActionManager am = ActionManager.Get(ActionType.AMT_Cupboard);
                    var data1 = new System.Collections.Generic.List<Group>();
                    data1.Add(groupByObj);
                    am.Begin<GroupDeleteAction>(data1);
                    // StateMainView is cast to the view matching the state: CupboardEditView in
                    // CupboardEditState, NewCupboardEditView in any other state.
                    if (baseState is CupboardEditState)
                    {
                        am.End((Sington<UIController>.Instance().StateMainView as CupboardEditView).UpdateUndoRedo);
                    }
                    else
                    {
                        am.End((Sington<UIController>.Instance().StateMainView as NewCupboardEditView).UpdateUndoRedo);
                    }
                    // ClearReloadDesInput on the cupboard edit view runs after every group delete,
                    // whichever state is current.
                    Sington<UIController>.Instance().GetView<CupboardEditView>().ClearReloadDesInput();
                }
                else
                {
                    // An ungrouped cupboard is deleted only in NewCupboardEditState, as a single
                    // Obj3DDeleteAction; in other states this branch does nothing.
                    NewCupboardEditState newCpBaseState = baseState as NewCupboardEditState;
                    if (newCpBaseState != null)
                    {
                        ActionManager am = ActionManager.Get(ActionType.AMT_Cupboard);
                        var data1 = new System.Collections.Generic.List<Object3D>();
                        data1.Add(cpItem);
                        am.Begin<Obj3DDeleteAction>(data1);
                        am.End((Sington<UIController>.Instance().StateMainView as NewCupboardEditView).UpdateUndoRedo);                      
                    }
                }
            }

            // This cleanup runs even when no action was taken. The state is read again, and if it
            // is a CupboardBaseState its right-menu flag is reset to None.
            CupboardBaseState curState = Sington<StateMgr>.Instance().GetCurState() as CupboardBaseState;
            if (curState != null)
            {
                curState.RightMenuSwitch(View3DFlag.None);
            }

            // Hides the gizmo, since its target may just have been removed, and marks the house
            // dirty.
            Sington<Axis3D>.Instance().HideAxis();
            Sington<Game.HouseManager.House>.Instance().MarkDirty(true);
        }
    }
}
