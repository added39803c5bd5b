using MinoLix.FloorTile;
using MinoLix.UIMgr;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The floor-tile editor's page of tiles and layouts; its rectangle button starts a new
    /// rectangular area in FloorTileEditView, as the editor's own button does.
    /// </summary>
    public class FloorTileWebView : WebView
    {
        public override string WebName
        {
            get { return "floor_tile_url"; }
        }

        public void ClickDrawRect(JSONNode node)
        {
            Sington<UIController>.Instance().GetView<FloorTileEditView>().OnClickDrawRectTgl(null);
        }

        /// <summary>
        /// The tile list's resources: marks those already downloaded (as UpdateResInfo).
        /// </summary>
        public void UpdateFloorResInfo(JSONNode node)
        {
            UpdateResInfo(node);
        }
    }
}
