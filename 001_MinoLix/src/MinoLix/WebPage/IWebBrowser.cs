/*
 * Defines floor material and file kinds, and the contract for an embedded web browser page.
 */
using UnityEngine;

namespace MinoLix.WebPage
{
    public enum FloorMatType
    {
        Normal,
        Tile,
        Waveline,
    }

    public enum FileType
    {
        CrashFile,
        NoSaveFile,
        IgnoreFile,
        None,
    }

    /// <summary>
    /// Exposes read-only refresh policy, URL and name. Implementers must support loading a URL,
    /// taking page info, refreshing and being marked dirty.
    /// </summary>
    public interface IWebBrowser
    {
        bool IsRefreshOnShow
        {
            get;
        }

        string BrowserURL
        {
            get;
        }

        string WebName
        {
            get;
        }

        void LoadUrl(string url);

        void SetPageInfo(WebPageInfo info);

        void Refresh();

        void MarkDirty();
    }
}
