/*
 * Names the layout styles for laying tiles: flat, I-shaped and 369.
 */
namespace MinoLix.TileSpace
{
	public enum LayoutWayStyle
	{
		e_Flat,
		e_IShaper,
		e_369
	}
}
