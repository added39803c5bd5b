/*
 * Names the three house views that BSP collections are kept for: overlook, roam and top view.
 */
namespace MinoLix.Game.HouseManager
{
	public enum HouseBspCollectionEnum
	{
		OverLook,
		Roam,
		TopView
	}
}
