/*
 * Offers one upload item that casts each selected Object3D to CupboardItem and passes the list to
 * UIHelper's cupboard upload view.
 */
using System.Collections.Generic;
using MinoLix.Actions;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
	class UploadCupRightMenu : RightMenuContent
	{
		public UploadCupRightMenu()
		{
			AddItem(null, "上传柜体", OnUpload);
		}

		private void OnUpload(RightMenuParamter data)
		{
			var arrObjects = (data.userData as List<Object3D>);
			List<CupboardItem> arrCupboards = new List<CupboardItem>();
			// Objects that are not CupboardItem become null entries, so the list keeps the
			// selection's count and order.
			for (int i = 0; i < arrObjects.Count; i++)
			{
				arrCupboards.Add(arrObjects[i] as CupboardItem);
			}
			Sington<UIHelper>.Instance().ShowCupboardUpload(true, arrCupboards);
		}
	}
}
