/*
 * Ranks UI views from the single state main screen through normal, popup and topmost.
 */
using MinoLix.Impl;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Res;
using MinoLix.Tool;

namespace MinoLix.UIMgr
{
	public enum ViewType
	{
		Main = 0,				// 状态主界面，唯一
		StateMain = 1,	// 子状态主界面，把它当做一种Main
		Normal,					// 普通界面
		Popup,					// Ｐopup界面,如果要剥夺Main的消息禁用，也归为此类
		Topmost					// 硬件线控制界面，常驻内存
	}
}
