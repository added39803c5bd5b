/*
 * Web view page that wraps the embedded browser with a title bar and a close button. PostInit
 * finds the title Text, the close Button and the background panel under the serialized title
 * panel. Each OnShow then sets the title from m_pageInfo and resizes the background and browser
 * panels to the page size. Closing goes through UIHelper.ShowGeneralWebView with false.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;
using MinoLix;
using MinoLix.WebPage;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.UIMgr;
using MinoLix.Tool;

public class GeneralWebView : WebView
{
	#region Fields  
	[SerializeField]
	GameObject m_TitlePanel; //标题栏位置
	Text m_textTitle; //标题
	GameObject m_btnClose;
	GameObject m_parentBGPanel;
	#endregion
	public override string WebName {
		get { return "GeneralWebView";}
	}
	protected override void PostInit ()
	{
		base.PostInit();
		if (m_TitlePanel != null) {
			m_textTitle = m_TitlePanel.GetComponentInChildren<Text> ();
			m_btnClose = m_TitlePanel.GetComponentInChildren<Button>().gameObject;
            m_parentBGPanel = m_TitlePanel.transform.parent.gameObject;
        }
		if (m_btnClose != null) {
			UIEventListener.Get (m_btnClose).onClick = ClickClose;
		}
	}
	protected override void OnShow ()
	{
		base.OnShow();
		InitCanvas ();
	}
	protected override void OnBrowserLoad (JSONNode obj)
	{
		base.OnBrowserLoad (obj);
	}
	public void InitCanvas ()
	{
		if (m_textTitle != null) {
			m_textTitle.text = m_pageInfo.TitleName;
		}
		Vector2 newSize = m_pageInfo.PageSize;
		// If either page dimension is zero or negative, the current layout is kept and only the
		// title text is updated.
		if (newSize.x <= 0 || newSize.y <= 0) {
			return;
		}

        RectTransform trTitle = m_TitlePanel.GetComponent<RectTransform>();
        trTitle.sizeDelta = new Vector2(trTitle.sizeDelta.x, m_intTitleHeight);
        // For example, an 800x600 page gives the background 800x636 with the 36-unit title bar.
        // The browser image panel keeps its width and gets height 600.
        m_parentBGPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, newSize.y + m_intTitleHeight);

        RectTransform trImg = m_BrowserImgPanel.GetComponent<RectTransform>();
		trImg.sizeDelta = new Vector2 (trImg.sizeDelta.x, newSize.y);
	}

	/// <summary>
	/// Title bar height in canvas units, used by InitCanvas both for the title panel and as extra
	/// height on the background.
	/// </summary>
	private float m_intTitleHeight = 36;

    //点击关闭
    private void ClickClose(GameObject obj)
    {
        Sington<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
    }
}
