/*
 * Sets up the editing mode for building a new cupboard. Entering switches to the overlook camera,
 * swaps the normal cupboard and 3D panels for the new-cupboard panel, and hides the house's
 * cupboard groups, furniture and object groups. Exiting shows those house objects again and clears
 * the cupboard action history.
 */
using UnityEngine;

namespace MinoLix.Game.States
{
    using ActionManager = MinoLix.Actions.ActionManager;
    using ActionType = MinoLix.Actions.ActionType;
    using BaseState = StatMgr.BaseState;
    using CameraManager = MinoLix.CameraMgr.CameraManager;
    using CameraState = MinoLix.CameraMgr.CameraState;
    using CupboardItem = Game.CupboardItem;
    using Object3D = Game.Object3D;
    using House = MinoLix.Game.HouseManager.House;
    using UIHelper = Tool.UIHelper;
    using UIController = UIMgr.UIController;
    using NewCupboardEditView = MinoLix.CupboardTool.NewCupboardEditView;

    internal class NewCupboardEditState : CupboardBaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);

            CameraManager.Instance().SwitchCamera(CameraState.Overlook);

            UIHelper.Instance().ShowCupboard(false);
            UIHelper.Instance().ShowCupLeftPanelView(false);
            UIHelper.Instance().ShowEdit3D(false);
            UIHelper.Instance().ShowNewCupboard(true);

            House.Instance().ShowCupboardGroups(false);
            House.Instance().ShowFurnitures(false);
            House.Instance().ShowObjGroup(false);
        }
        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            House.Instance().ShowCupboardGroups(true);
            House.Instance().ShowFurnitures(true);
            House.Instance().ShowObjGroup(true);
            // Clearing the cupboard action list on exit drops undo and redo steps made in this
            // mode; the view's UpdateUndoRedo is handed in so its buttons can refresh after the
            // clear.
            ActionManager.Get(ActionType.AMT_Cupboard).Clear(UIController.Instance().GetView<NewCupboardEditView>().UpdateUndoRedo);
        }

        public override void ShowRightMenu(Object3D obj)
        {
            // Objects that are not CupboardItem get no right-click menu in this state.
            if (obj is CupboardItem)
            {
                RightMenuSwitch(View3DFlag.NewCupboardView);

                UIHelper.Instance().ShowCupboardEditMenu(true, obj as CupboardItem);
            }
        }

    }
}
