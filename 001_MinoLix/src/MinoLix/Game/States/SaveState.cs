/*
 * Saves the current house plan in coroutines. Save stamps a new modify time on the house info,
 * takes a screenshot with the 2D view briefly framed for it, then uploads or saves through
 * GameClient and reports to a completion handler. Entering SaveState starts this path, and
 * PostSave then switches to options.gotoStateType on success or back to the entering state on
 * failure. The OffState variants save without a state change and only run the caller's callback.
 * DoSave, DoSaveState, DoSaveOffState and SavePure push a waiting view that the later handlers
 * pop.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.StatMgr;
using MinoLix.Draw2D;
using MinoLix.Main;
using MinoLix.Impl;
using PritaDex.Utility;
using MinoLix.Utility;
using MinoLix.HUD;
using MinoLix.Edit3D;

namespace MinoLix.Game.States
{
    class SaveState : BaseState
    {
        /// <summary>
        /// Set on Enter. RoamState compares it with itself to recognise the return from a save it
        /// started.
        /// </summary>
        public BaseState PreState
        {
            get;
            private set;
        }
        public BaseState NextState
        {
            get;
            private set;
        }
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            this.PreState = PreState;
            // Enter throws unless UserData is SavingOptions. The entering state's type is stored
            // so that PostSave can return to it if saving fails.
            SavingOptions options = UserData as SavingOptions;
            if (options == null)
                throw new InvalidOperationException("[SaveState.Enter] you must set SavingData when enter SaveState");

            options.preStateType = PreState.GetType();

            DoSave(options);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            this.NextState = NextState;
            // The 2D view is hidden unless the next state is Draw2DState, the 3D view unless it
            // is a ThreeDState, so a save that goes on to the desktop hides both.
            if (!(NextState is Draw2DState))
            {
                UIHelper.Instance().ShowDraw2D(false);
            }
            if(!(NextState is ThreeDState))
            {
                UIHelper.Instance().ShowEdit3D(false);
            }
        }

        /// <summary>
        /// 保存并返回
        /// </summary>
        public static void DoSave(SavingOptions data)
        {
            // Every push of the waiting view must be matched by exactly one pop, either on
            // SaveOffState's failure path or in PostSave or PostSaveOffState.
            WaitingViewMgr.Instance().PushWaitingStack();

            // The coroutine is hosted by the SystemManager component, so Enter returns at once and
            // the state change comes later from PostSave.
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(Save(data));
        }

        /// <summary>
        /// Unlike DoSave, this and DoSaveState are themselves coroutines for a caller to run or
        /// yield on, and both check for null options before pushing the waiting view.
        /// </summary>
        public static IEnumerator DoSaveOffState(SavingOptions data)
        {
            if (data == null)
                throw new InvalidOperationException("[SaveState.Enter] you must set SavingData when enter SaveState");

            WaitingViewMgr.Instance().PushWaitingStack();

            yield return SaveOffState(data);
        }

        public static IEnumerator DoSaveState(SavingOptions data)
        {
            if (data == null)
                throw new InvalidOperationException("[SaveState.Enter] you must set SavingData when enter SaveState");

            WaitingViewMgr.Instance().PushWaitingStack();

            yield return Save(data);
        }

        /// <summary>
        /// Completion handler for Save. It pops the waiting view first, then goes to gotoStateType
        /// on success or to preStateType on failure, handing m_callBackFunc to the new state.
        /// </summary>
        static void PostSave(object userData, bool bSuccess)
        {
            WaitingViewMgr.Instance().PopWaitingStack();

            SavingOptions options = userData as SavingOptions;
            if (options == null)
            {
                throw new InvalidOperationException("[PostSave] Invalid parameters passed in when goto SaveState!");
            }

            Type stateType = null;
            if (bSuccess)
            {
                stateType = options.gotoStateType;
            }
            else
            {
                stateType = options.preStateType;
            }

            StatMgr.StateMgr.Instance().GotoStateAsync(stateType, options.m_callBackFunc);
        }

        /// <summary>
        /// Completion handler for saves that stay in the current state. A failure shows a message
        /// and a success runs m_callBackFunc; null options stop after the pop.
        /// </summary>
        static void PostSaveOffState(object userData, bool bSuccess)
        {
            WaitingViewMgr.Instance().PopWaitingStack();

            SavingOptions options = userData as SavingOptions;
            if (options == null)
            {
                return;
            }


            if (!bSuccess)
            {
                UIHelper.Instance().LogMessage("方案保存失败！", MessageColor.Black);
                return;
            }

            if (options.m_callBackFunc != null)
            {
                options.m_callBackFunc();
            }
        }

        /// <summary>
        /// For 2D houses the screenshot is framed on the rooms with the grid hidden and
        /// InScreenShoot set, and PostTakeScreenShot undoes each of these afterwards. 3D saves
        /// leave the view as it is.
        /// </summary>
        static void PreTakeScreenShot(object userData)
        {
            SavingOptions options = userData as SavingOptions;
            if ((Game.HouseManager.HouseType.e_2DType == options.eHouseType))
            {
                Draw2DView view = UIController.Instance().GetView<Draw2DView>();
                view.ShowRoom(true);
                view.EnableDrawGrid(false);
                view.AdjustToCenter();

                view.InScreenShoot = true;
            }
        }

        static void PostTakeScreenShot(object userData)
        {
            SavingOptions options = userData as SavingOptions;
            if ((Game.HouseManager.HouseType.e_2DType == options.eHouseType))
            {
                Draw2DView view = UIController.Instance().GetView<Draw2DView>();
                view.GoToCurRoomState();
                view.EnableDrawGrid(true);
                view.RecoverBackup();

                view.InScreenShoot = false;
            }
        }

        static IEnumerator Save(SavingOptions data)
        {
            // The house info is copied, given the current time as its modify time, and set back,
            // so the saved plan carries the time of this save.
            HouseInfo info = House.Instance().GetHouseInfoCopy();
            info.m_strModifyTime = StaticFuncs.GetFullTimeString();
            House.Instance().SetHouseInfo(info);

            string strScreenShot = GameClient.GetScreenshotName();
            yield return Sington<GameClient>.Instance().TakeScreenShot(strScreenShot, new SimpleCallback(PreTakeScreenShot), new SimpleCallback(PostTakeScreenShot), data);
            // data.strScreenShot is read after the screenshot step, and an empty value counts as a
            // failed screenshot. The save then ends through PostSave with failure, which returns
            // to the previous state.
            if (string.IsNullOrEmpty(data.strScreenShot))
            {
                UnityEngine.Debug.LogWarning("[SaveState.Save] Can not take screen shot!");
                 UIHelper.Instance().LogMessage("截图失败，请重试", MessageColor.Black);
                 // PostSave pops the waiting stack for this save.
                 Edit3DModel model = UIController.Instance().GetModel<Edit3DView, Edit3DModel>();
                 model.OpenOrder = false;
                 PostSave(data, false);
                 yield break;
            }

            // When bSaveAs is set the plan goes through SaveGamePure to strSavePath; otherwise it
            // goes through UploadGame. Both report to PostSave with the same options.
            if (!data.bSaveAs)
            {
                yield return Sington<GameClient>.Instance().UploadGame(data.strSavePath, data.strScreenShot, null, new CommonListener(PostSave, data));
            }
            else
            {
                yield return Sington<GameClient>.Instance().SaveGamePure(data.strSavePath, data.strScreenShot, null, new CommonListener(PostSave, data));
            }
        }

        /// <summary>
        /// Same steps as Save, but without the modify-time update. It pops on screenshot failure
        /// itself because no completion handler is reached on that path.
        /// </summary>
        public static IEnumerator SaveOffState(SavingOptions data)
        {
            string strScreenShot = GameClient.GetScreenshotName();
            yield return Sington<GameClient>.Instance().TakeScreenShot(strScreenShot, new SimpleCallback(PreTakeScreenShot), new SimpleCallback(PostTakeScreenShot), data);
            if (string.IsNullOrEmpty(data.strScreenShot))
            {
                UnityEngine.Debug.LogWarning("[SaveState.Save] Can not take screen shot!");
                UIHelper.Instance().LogMessage("截图失败，请重试", MessageColor.Black);
                WaitingViewMgr.Instance().PopWaitingStack();
                yield break;
            }

            if (!data.bSaveAs)
            {
                yield return Sington<GameClient>.Instance().UploadGame(data.strSavePath, data.strScreenShot, null, new CommonListener(PostSaveOffState, data));
            }
            else
            {
                yield return Sington<GameClient>.Instance().SaveGamePure(data.strSavePath, data.strScreenShot, null, new CommonListener(PostSaveOffState, data));
            }
        }

        /// <summary>
        /// Skips the screenshot and the waiting-view push, and saves with whatever strScreenShot
        /// the options already hold.
        /// </summary>
        public static IEnumerator AutoSave(SavingOptions data)
        {
            yield return Sington<GameClient>.Instance().SaveGamePure(data.strSavePath, data.strScreenShot, null, new CommonListener(PostSaveOffState, data));
        }

        [Console]
        public static void SavePure()
        {
            WaitingViewMgr.Instance().PushWaitingStack();

            string outFilePath = null;
            // A zero result from the dialog counts as cancel, as does an empty path below; both
            // pop the waiting view and save nothing.
            if (Utility.PcWindowsSetting.DisplaySaveDialog("保存为", "", "", "hpack", "hpack文件(*.hpack)|*.hpack||", out outFilePath) == 0)
            {
                WaitingViewMgr.Instance().PopWaitingStack();
                return;
            }

            if (!string.IsNullOrEmpty(outFilePath))
            {
                
                // A file already at the chosen path is deleted before saving.
                if (File.Exists(outFilePath))
                {
                    EmFile.Delete(outFilePath);
                }

                BaseState curState = StateMgr.Instance().GetCurState();
                HouseType type = HouseType.e_None;
                if (curState is Draw2DState)
                {
                    type = HouseType.e_2DType;
                }
                else
                {
                    type = HouseType.e_3DType;
                }
                SavingOptions options = new SavingOptions(typeof(Draw2DState), type, outFilePath);
                // Saves straight through SaveGamePure with no screenshot step; PostSave then makes
                // the state change from these options.
                SingtonWithComponent<SystemManager>.Instance().StartCoroutine(((GameClient)Sington<GameClient>.Instance()).SaveGamePure(options.strSavePath, options.strScreenShot, null, new CommonListener(PostSave, options)));
            }
            else
            {
                WaitingViewMgr.Instance().PopWaitingStack();
                return;
            }
        }
    }
}
