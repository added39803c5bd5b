/*
 * Child menu holding an item's sub-items, plus a panel GameObject reference.
 */
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
	public class SubMenuContent : RightMenuContent
	{
		public GameObject ContentPanel { get; set; }
	}
}
