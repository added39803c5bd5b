using MinoLix.DropCeilings;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The drop-ceiling editor's page of shapes: each button starts drawing a polyline,
    /// rectangle or circle ceiling in DropCeilingEditView, with or without a lamp trough, as the
    /// editor's own buttons do.
    /// </summary>
    public class DropCeilWebView : WebView
    {
        public override string WebName
        {
            get { return "drop_ceil_url"; }
        }

        private static DropCeilingEditView EditView
        {
            get { return Sington<UIController>.Instance().GetView<DropCeilingEditView>(); }
        }

        public void ClickDrawLine(JSONNode node)
        {
            EditView.OnClickDrawLine(null);
        }

        public void ClickDrawLineLamp(JSONNode node)
        {
            EditView.OnClickDrawLineLamp(null);
        }

        public void ClickDrawRect(JSONNode node)
        {
            EditView.OnClickDrawRect(null);
        }

        public void ClickDrawRectLamp(JSONNode node)
        {
            EditView.OnClickDrawRectLamp(null);
        }

        public void ClickDrawCircle(JSONNode node)
        {
            EditView.OnClickDrawCircle(null);
        }

        public void ClickDrawCircleLamp(JSONNode node)
        {
            EditView.OnClickDrawCircleLamp(null);
        }
    }
}
