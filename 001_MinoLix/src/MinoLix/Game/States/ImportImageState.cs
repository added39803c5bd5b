/*
 * Image import state. Entry hides the 2D drawing and the room and segment describes, disables the
 * main bar buttons and shows the import image view. Exit reverses each of those steps.
 */
using UnityEngine;
using MinoLix.DescribeMgr;
using MinoLix.MainBar;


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
	internal class ImportImageState : BaseState
	{
		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState, UserData);

			Sington<UIHelper>.Instance().ShowDraw2D(false);
			Sington<DescribeManager>.Instance().ShowRoomDescribe(false);
			Sington<DescribeManager>.Instance().ShowSegDescribe(false);
			// Passing false disables the buttons; Exit passes true to re-enable them.
			UIController.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(false);
			UIHelper.Instance().ShowImportImageView(true);
		}

		public override void Exit(BaseState NextState)
		{
			base.Exit(NextState);
			Sington<UIHelper>.Instance().ShowDraw2D(true);
			Sington<DescribeManager>.Instance().ShowRoomDescribe(true);
			Sington<DescribeManager>.Instance().ShowSegDescribe(true);
			UIController.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn(true);
			UIHelper.Instance().ShowImportImageView(false);
		}
	}
}
