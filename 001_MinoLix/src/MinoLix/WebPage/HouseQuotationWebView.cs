namespace MinoLix.WebPage
{
    /// <summary>
    /// The quotation of the current house.
    /// </summary>
    public class HouseQuotationWebView : WebView
    {
        public override string WebName
        {
            get { return "house_quotation_url"; }
        }
    }
}
