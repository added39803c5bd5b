/*
 * Provides the right-click menu for an existing ObjectGroup, with userData cast to ObjectGroup.
 * Move and rotate attach the Axis3D gizmo directly to the group, and delete runs
 * ObjGroupDeleteAction through the 3D ActionManager. Unpacking is handed to GroupActionMgr, and
 * upload only opens the group upload web view.
 */
using System.Collections.Generic;
using MinoLix.Edit3D;
using MinoLix.Game.Main;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.UIMgr;

namespace MinoLix.Game.RightMenu
{
	class ObjectGroupRightMenu : RightMenuContent
	{
		public ObjectGroupRightMenu()
		{
			AddItem(null, "移动", OnMove);
			AddItem(null, "旋转", OnRotate);
			AddItem(null, "删除", OnDelete);
			AddItem(null, "解组", OnUnPack);
			AddItem(null, "上传", OnUpload);
		}
		private void OnMove(RightMenuParamter data)
		{
			ObjectGroup objGroup = data.userData as ObjectGroup;
			if (objGroup != null)
			{
				Sington<Axis3D>.Instance().ShowAxis(objGroup, Axis3D.EAxisType.AT_Move);
			}
		}

		private void OnRotate(RightMenuParamter data)
		{
			ObjectGroup obj = data.userData as ObjectGroup;
			if (obj != null)
			{
				Sington<Axis3D>.Instance().ShowAxis(obj, Axis3D.EAxisType.AT_Rotate);
			}
		}

		private void OnDelete(RightMenuParamter data)
		{
			ObjectGroup obj = data.userData as ObjectGroup;
			if (obj != null)
			{
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                // The delete action takes a list of groups, so the single group is wrapped in a
                // one-element list.
                mgr.Begin<ObjGroupDeleteAction>((new List<ObjectGroup>() { obj }));
				ActionManager.Get(ActionType.AMT_3D).End((UIController.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
			}
		}

		private void OnUnPack(RightMenuParamter data)
		{
			ObjectGroup obj = data.userData as ObjectGroup;
			// Ungrouping is delegated entirely to GroupActionMgr with the cast result.
			Sington<GroupActionMgr>.Instance().UnPack(obj);
		}

		private void OnUpload(RightMenuParamter data)
		{
			ObjectGroup obj = data.userData as ObjectGroup;
			if (obj == null)
			{
				return;
			}

			// The group is not passed to the view; it only gates whether the upload view is shown.
			Sington<UIHelper>.Instance().ShowObjectGroupUploadWebView(true);
		}
	}
}
