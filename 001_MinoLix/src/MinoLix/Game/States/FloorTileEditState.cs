/*
 * Floor tile editing state. Entry switches to the 2D view camera and opens the floor tile web view
 * and the edit view, and exit closes both again; input handling is left to BaseState.
 */
using UnityEngine;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Main;
using MinoLix.Impl;
using MinoLix.Asset;
using MinoLix.Structure;
using MinoLix.Touch;
using MinoLix.UI3D;
using MinoLix.UIMgr;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.Event;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;
using MinoLix.Game.MoveObject;
using MinoLix.Game.SelectObjects;
using MinoLix.Game.WinDoorManager;
using MinoLix.FloorTile;
using MinoLix.StatMgr;

namespace MinoLix.Game.States
{
	/// <summary>
	/// 地板编辑状态
	/// </summary>
	internal class FloorTileEditState : BaseState
	{
		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);
			CameraManager.Instance().SwitchCamera(CameraState.TwoDView);
			UIHelper.Instance().ShowFloorTileWebView(true);
			UIHelper.Instance().ShowFloorTileEditView(true);
		}

		public override void Exit(BaseState NextState)
		{
			// Closes the same two views that Enter opened.
			base.Exit(NextState);
			UIHelper.Instance().ShowFloorTileWebView(false);
			UIHelper.Instance().ShowFloorTileEditView(false);
		}
	}
}
