using MinoLix.Mask;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// While the mask shows, the views take every mouse and key event, so none reaches the state;
    /// hidden, it takes none.
    /// </summary>
    public class MaskViewTests
    {
        [Fact]
        public void ShownMaskTakesEveryEvent()
        {
            UIController ui = new UIController();
            ui.Bind<MaskView>("MaskCanvas", null, false);

            ui.ShowView(typeof(MaskView), true, ShowManner.OverLapped);
            Assert.True(ui.ProcessEvent(p => p.OnLButtonDown(Vector3.zero)));
            Assert.True(ui.ProcessEvent(p => p.OnMouseScroll(1f)));
            Assert.True(ui.ProcessEvent(p => p.OnKeyDown(KeyCode.Delete, PressedKey.PK_None)));

            ui.ShowView(typeof(MaskView), false, ShowManner.OverLapped);
            Assert.False(ui.ProcessEvent(p => p.OnLButtonDown(Vector3.zero)));
        }
    }
}
