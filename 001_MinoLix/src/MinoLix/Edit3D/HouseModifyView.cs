/*
 * Connects three buttons in PostInit. Replace hides this view and opens the replace-house model
 * view, and close just hides it. Change requests an asynchronous switch to DimensionSwitchState,
 * then sets ClearCanvas on the House and removes the current floor's lights and light groups.
 */
using MinoLix.UIMgr;
using UnityEngine;
using State = UnityEngine.SerializeField;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.Tool;

namespace MinoLix.Edit3D
{
    public class HouseModifyView : ViewPresenter
    {
        [State] GameObject m_CloseChangeHouseBtn;

        [State] GameObject m_ChangeHouseBtn;

        [State] GameObject m_ReplaceHouseBtn;

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_ReplaceHouseBtn).onClick = ClickReplaceHouseBtn;
            UIEventListener.Get(m_ChangeHouseBtn).onClick = ClickChangeHouseBtn;
            UIEventListener.Get(m_CloseChangeHouseBtn).onClick = ClickCloseChangeHouseBtn;
        }

        private void ClickReplaceHouseBtn(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowHouseModifyView(false);
            // The second argument is passed as null.
            Sington<UIHelper>.Instance().ShowReplaceHouseModelView(true, null);
        }

        private void ClickChangeHouseBtn(GameObject obj)
        {
            // GotoStateAsync is not awaited, so the light clearing below is issued right after the
            // state change is requested.
            DoEnter2D();
            
            Sington<House>.Instance().ClearCanvas = true;
            Sington<House>.Instance().GetCurrentFloor().DeleteAllLights();
            Sington<House>.Instance().GetCurrentFloor().ClearAllLightsObjectGroups();
        }
        private void DoEnter2D()
        {
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(DimensionSwitchState),null);
            Sington<UIHelper>.Instance().ShowHouseModifyView(false);
        }

        private void ClickCloseChangeHouseBtn(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowHouseModifyView(false);
        }
    }
}
