namespace MinoLix.WebPage
{
    /// <summary>
    /// The form that uploads a furniture group to the library.
    /// </summary>
    public class ObjectGroupUploadWebView : WebView
    {
        public override string WebName
        {
            get { return "objgroup_upload_url"; }
        }
    }
}
