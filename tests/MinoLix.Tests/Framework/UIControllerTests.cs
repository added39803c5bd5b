using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// A view bound by UIController to a canvas of the (placeholder) UI root, shown and hidden
    /// in the StateMain role, and a click the event system delivers reaching the listener the view
    /// set in PostInit.
    /// </summary>
    public class UIControllerTests
    {
        public class ProbeView : ViewPresenter
        {
            [SerializeField]
            private GameObject m_Button = null;

            public int m_nClicks;
            public int m_nShows;
            public int m_nHides;

            public GameObject Button { get { return m_Button; } }

            protected override void PostInit()
            {
                base.PostInit();
                UIEventListener.Get(m_Button).onClick = delegate (GameObject go) { m_nClicks++; };
            }

            protected override void OnShow() { m_nShows++; }
            protected override void OnHide() { m_nHides++; }
        }

        [Fact]
        public void BindsShowsHidesAndReceivesClicks()
        {
            UIController ui = new UIController();
            ProbeView view = ui.Bind<ProbeView>("ProbeCanvas", new UIModel(), false);

            Assert.Same(view, ui.GetView<ProbeView>());
            Assert.Equal("UIRoot/ProbeCanvas", view.transform.parent.name + "/" + view.name);
            Assert.False(view.gameObject.activeSelf);

            ui.ShowView(typeof(ProbeView), true, ShowManner.StateMain);
            ui.Tick(0f);
            Assert.True(view.gameObject.activeSelf);
            Assert.Same(view, ui.StateMainView);

            PointerEventData data = new PointerEventData(EventSystem.current);
            ExecuteEvents.ExecuteHierarchy(view.Button, data, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, view.m_nClicks);

            ui.ShowView(typeof(ProbeView), false, ShowManner.StateMain);
            Assert.False(view.gameObject.activeSelf);
            Assert.NotSame(view, ui.StateMainView);
            Assert.Equal(1, view.m_nShows);
            Assert.Equal(1, view.m_nHides);
        }
    }
}
