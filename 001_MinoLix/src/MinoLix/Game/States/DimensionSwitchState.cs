/*
 * Serves as a transit state between 2D drawing and the 3D views. Entering from Draw2DState heads
 * to OverlookState, entering from a ThreeDState heads back to Draw2DState, and entering from any
 * other state throws. If the house is dirty, the switch goes through SaveState.DoSave with a fresh
 * cache file, whose SavingOptions carry the target state, the house type and the source state.
 * Otherwise StateMgr.GotoState switches at once. Exit hides the 2D drawing view when moving into a
 * ThreeDState, and otherwise calls ThreeDState.Exit3D.
 */
using System;
using MinoLix.CameraMgr;
using MinoLix.Game.HouseManager;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using PritaDex;
using UnityEngine;

namespace MinoLix.Game.States
{
    class DimensionSwitchState : BaseState
    {
        public DimensionSwitchState()
        {

        }

        public override void Enter(BaseState PreState, object UserData)
        {
            Debug.Log("DimensionSwitchState Exit PreSate ==" + PreState.GetType());
            if (PreState is Draw2DState) //2D切3D
            {
                Process2DTo3D();
            }
            else if (PreState is ThreeDState)//3D切2D
            {
                // The concrete 3D state type is passed on, so it becomes the source state recorded
                // in the save options.
                Process3DTo2D(PreState.GetType());
            }
            else
            {
                throw new InvalidOperationException("[DimensionSwitchState.Enter] DimensionSwitchState can only be entered from Draw2DState or ThreeDState");
            }
        }



        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            if (NextState is ThreeDState)
            {
                Sington<UIHelper>.Instance().ShowDraw2D(false);
            }
            else
            {
                ThreeDState.Exit3D(NextState);
            }
        }

        protected void Process2DTo3D()
        {
            // The house type passed is that of the side being left: e_2DType here, and e_3DType
            // when going back to Draw2DState.
            TryGotoState(typeof(Draw2DState), typeof(OverlookState), HouseType.e_2DType);
        }

        protected void Process3DTo2D(Type PreStateType)
        {
            TryGotoState(PreStateType, typeof(Draw2DState), HouseType.e_3DType);
        }

        protected void TryGotoState(Type FromStateType, Type ToStateType, HouseType eType)
        {
            if (Sington<House>.Instance().IsDirty())
            {
                string path = Sington<UserHelper>.Instance().GenerateCacheFilePath();

                // With an empty cache path, no save and no state switch happen.
                if (!string.IsNullOrEmpty(path))
                {
                    // 清除缓存文件
                    if (System.IO.File.Exists(path))
                        global::EmFile.Delete(path);

                    SaveState.DoSave(
                        new SavingOptions(
                            ToStateType,
                            eType,
                            path,
                            false,
                            null)
                            {
                                preStateType = FromStateType
                            }
                        );
                }
            }
            else
            {
                Sington<StateMgr>.Instance().GotoState(ToStateType);
            }
        }
    }
}
