namespace MinoLix.UIMgr
{
	/// <summary>
	/// UI显示方式
	/// </summary>
	public enum ShowManner
	{
		/// <summary>
		/// 替代主窗口，Main窗口会最先Close或弹到stack的底部，此类最多同时一个
		/// </summary>
		Main = 0,
		/// <summary>
		/// Only Main and StateMain share their values with ViewType. Popup is 4 here but 3 there.
		/// </summary>
		StateMain,
		/// <summary>
		/// 坑在那里，其他View不会对其操作
		/// </summary>
		OverLapped,
		/// <summary>
		/// 同Normal，可能创建新类型的窗口，可能叠在原来的窗口上，可能替代和原来的窗口位置，具体看实现，自动
		/// </summary>
		Replace,
		/// <summary>
		/// 弹出式窗口，可以导致穿透操作被暂时禁用，具体禁用规则看实现，自动
		/// </summary>
		Popup
	}
}
