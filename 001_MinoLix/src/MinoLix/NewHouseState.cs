/*
 * Creates a new empty house and then moves to the 2D drawing state. Because the guid initialisers
 * run as coroutines, the setup is started from Enter on SystemManager. It waits for the house guid
 * and then the plan guid before the state changes.
 */
using UnityEngine;

namespace MinoLix
{
    namespace Game.States
    {
        using BaseState = StatMgr.BaseState;
        using House = MinoLix.Game.HouseManager.House;
        using StateMgr = StatMgr.StateMgr;
        using HouseInfo = MinoLix.Game.HouseManager.HouseInfo;
        using UserHelper = MinoLix.Tool.UserHelper;

        internal class NewHouseState : BaseState
        {
            public NewHouseState()
            {

            }

            public override void Enter(BaseState PreState, object UserData)
            {
                base.Enter(PreState, UserData);

                SystemManager.Instance().StartCoroutine(Init(PreState, UserData));
            }

            private System.Collections.IEnumerator Init(BaseState PreState, object UserData)
            {
                // The new house is forced before the guids are made, so the identifiers belong to
                // the new house and not to the one loaded before.
                House.Instance().ForceCreateNew();

                yield return House.Instance().InitHouseGuid();

                yield return House.Instance().InitPlanGuid();

                // The info is read as a copy, stamped with the current app version, and written
                // back through SetHouseInfo. Changing the copy alone would not change the house.
                MinoLix.Game.HouseManager.HouseInfo info = House.Instance().GetHouseInfoCopy();
                info.m_strVersion = UserHelper.Instance().AppVersion;
                House.Instance().SetHouseInfo(info, false);

                // UserData is passed through unchanged, so any callback given to this state
                // reaches Draw2DState.
                StateMgr.Instance().GotoState(typeof(Draw2DState), UserData);
            }
        }
    }
}
