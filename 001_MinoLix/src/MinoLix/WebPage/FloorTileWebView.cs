using System.Collections;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.TileSpace;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.UploadMgr;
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

        /// <summary>
        /// The page's "custom design": starts drawing an area of one's own as a polyline.
        /// </summary>
        public void ClickCustomDesign(JSONNode node)
        {
            Sington<UIController>.Instance().GetView<FloorTileEditView>().OnClickDrawLineTgl(null);
        }

        /// <summary>
        /// The page's choice of a tile style (node[0] its guid): its details are fetched and it
        /// is laid on the selected area, and the editor shows the area's new values (its gap among
        /// them); without a selected area the user is asked for one. The mask view takes the input
        /// while the server answers, so the selection cannot change meanwhile.
        /// </summary>
        public void ClickFloorItems(JSONNode node)
        {
            StartCoroutine(LayTileStyle((string)node[0]));
        }

        private IEnumerator LayTileStyle(string strGuid)
        {
            Area area = Sington<UIController>.Instance().GetModel<FloorTileEditView, FloorTileEditModel>().SelectedArea;
            if (area == null)
            {
                Sington<UIHelper>.Instance().LogMessage("请先选择区域");
                yield break;
            }
            TileStyleInfo info = new TileStyleInfo();
            info.Guid = strGuid;
            TileStyleDetailRequest req = TileStyleDetailRequest.PostRequest(info);
            Sington<UIHelper>.Instance().ShowMaskView(true);
            yield return new AsyncNetOp(req);
            Sington<UIHelper>.Instance().ShowMaskView(false);
            if (req.GetState() != UploadState.Succeed)
            {
                Sington<UIHelper>.Instance().LogMessage("铺贴样式请求失败(~@~)");
                yield break;
            }
            Sington<AreaOperation>.Instance().CreateCustomModel(area, req.GetTileStyleInfo());
            Sington<UIController>.Instance().GetView<FloorTileEditView>().UpdateAreaSetting(area);
        }

        /// <summary>
        /// The page's choice of a border tile (node[0] its width, node[1] its length, in
        /// meters): the selected area's wave lines are rebuilt with it.
        /// </summary>
        public void ClickWavelineMatItem(JSONNode node)
        {
            Area area = Sington<UIController>.Instance().GetModel<FloorTileEditView, FloorTileEditModel>().SelectedArea;
            if (area == null)
            {
                Sington<UIHelper>.Instance().LogMessage("请先选择区域");
                return;
            }
            FloorMatItem item = new FloorMatItem();
            item.Width = (float)node[0];
            item.Length = (float)node[1];
            Sington<UIController>.Instance().GetView<FloorTileEditView>().RecreateWavelines(Sington<AreaOperation>.Instance().GetTile(area), item);
        }
    }
}
