/*
 * Loads a saved house package and then picks the next state. Enter shows a waiting view and starts
 * the game client's load as a coroutine. It passes PreLoad, which removes the user cache
 * directory, and PostLoad, which is given the previous state. After a successful load, 2D houses
 * go to the 2D drawing state, or to the overlook state when a house model is being replaced. Other
 * houses go straight to the overlook state. The package is then copied for auto-save once the
 * house and plan guids are ready. A failed load returns to the type of the previous state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using MinoLix.Impl;

namespace MinoLix
{
    namespace Game.States
    {
        using BaseState = StatMgr.BaseState;
        using House = MinoLix.Game.HouseManager.House;
        using StateMgr = StatMgr.StateMgr;
        using UIHelper = MinoLix.Tool.UIHelper;
        using UserHelper = MinoLix.Tool.UserHelper;
        using WaitingViewMgr = Tool.WaitingViewMgr;
        using Draw2DView = MinoLix.Draw2D.Draw2DView;
        using Draw2DModel = MinoLix.Draw2D.Draw2DModel;
        using UIController = MinoLix.UIMgr.UIController;
        using HouseInfo = MinoLix.Game.HouseManager.HouseInfo;
        using HouseType = MinoLix.Game.HouseManager.HouseType;

        using MinoLix.Tool;

        internal class LoadHpackState : BaseState
        {
            public LoadHpackState()
            {
            }

            public void PreLoad(object userData)
            {
                string CacheDirectoryPath = Sington<UserHelper>.Instance().GetCacheDirectory();

                // Any exception from the recursive delete is caught and ignored, so loading goes
                // on even if the cache cannot be removed.
                if (Directory.Exists(CacheDirectoryPath))
                {
                    try
                    {
                        Directory.Delete(CacheDirectoryPath, true);
                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// userData is the PreState given to the CommonListener in Enter, so on failure the
            /// state machine goes back to a new visit of that state's type.
            /// </summary>
            public void PostLoad(object userData, bool bSuccess)
            {
                if (bSuccess)
                {
                    HouseInfo CopyInfo = House.Instance().GetHouseInfoCopy();
                    if (HouseType.e_2DType == CopyInfo.m_eHouseType)
                    {
                        // When the house model is being replaced, the file and house author and
                        // guid fields are copied from TempHouseInfo into the loaded HouseInfos, so
                        // the loaded model keeps the identity of the house it replaces.
                        // OverlookState.Enter then completes the replacement and clears the flag.
                        if (House.Instance().IsReplaceHouseModel)
                        {
                            StateMgr.Instance().GotoStateAsync(typeof(OverlookState), null);
                            HouseInfo LoadCopy = House.Instance().HouseInfos;
                            HouseInfo TmepInfo = House.Instance().TempHouseInfo;
                            LoadCopy.m_strFileAuthor = TmepInfo.m_strFileAuthor;
                            LoadCopy.m_strFileGuid = TmepInfo.m_strFileGuid;
                            LoadCopy.m_strFromGuid = TmepInfo.m_strFromGuid;
                            LoadCopy.m_strHouseAuthor = TmepInfo.m_strHouseAuthor;
                            LoadCopy.m_strHouseGuid = TmepInfo.m_strHouseGuid;
                        }
                        else
                        {
                            StateMgr.Instance().GotoStateAsync(typeof(Draw2DState), null);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("load pack enter");
                        PostLoadAction();
                        // InitCamera is set before going to the overlook state, which appears to
                        // be what tells the camera to set up again for the newly loaded house.
                        House.Instance().InitCamera = true;
                        StateMgr.Instance().GotoStateAsync(typeof(OverlookState), null);
                        UnityEngine.Debug.Log("load pack exit");
                    }

                    UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetAdjust2Center();
                    // The copy runs as a coroutine on SystemManager because HPackCopy must wait
                    // for the guid initialisers first.
                    SystemManager.Instance().StartCoroutine(HPackCopy());
                }
                else
                {
                    StateMgr.Instance().GotoStateAsync(userData.GetType(), null);
                }
            }

            IEnumerator HPackCopy()
            {
                // Both guids are awaited in order before the package is handed to the auto-save
                // manager, so the copy is made only after the house and plan identifiers exist.
                yield return House.Instance().InitHouseGuid();

                yield return House.Instance().InitPlanGuid();

                AutoSaveMgr.AutoSaveManager.Instance().HpackCopy(House.Instance().GetLoadingPath());
            }

            public void PostLoadAction()
            {

            }

            public override void Enter(BaseState PreState, object UserData)
            {
                base.Enter(PreState, UserData);

                UIHelper.Instance().ShowUserCenterWebView(false);

                // Each push here is matched by the pop in Exit, so the waiting view stays up
                // through the whole asynchronous load, whichever state comes next.
                WaitingViewMgr.Instance().PushWaitingStack();

                HpackOperation operation = HpackOperation.None;
                // Only a UserData equal to HpackOperation.DeleteFile selects DeleteFile; null or
                // any other value loads with None.
                if (UserData != null)
                {
                    if (UserData.Equals(HpackOperation.DeleteFile)) operation = HpackOperation.DeleteFile;
                    else operation = HpackOperation.None;
                }
                else
                {
                    operation = HpackOperation.None;
                }

                ResourceLoadStatisticalMgr.Instance().InitStatisticalData();

                string strPath = House.Instance().GetLoadingPath();

                SystemManager.Instance().StartCoroutine(GameClient.Instance().LoadGame(strPath, operation, new SimpleListener(
                    new SimpleCallback(PreLoad), null), new CommonListener(PostLoad, PreState)));
            }

            public override void Exit(BaseState NextState)
            {
                WaitingViewMgr.Instance().PopWaitingStack();
            }
        }
    }
}
