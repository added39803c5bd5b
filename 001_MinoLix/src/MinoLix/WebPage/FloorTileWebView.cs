namespace MinoLix.WebPage
{
    /// <summary>
    /// The floor-tile editor's page of tiles and layouts.
    /// </summary>
    public class FloorTileWebView : WebView
    {
        public override string WebName
        {
            get { return "floor_tile_url"; }
        }
    }
}
