/*
 * Single-bit values let selection masks be combined; All fills sixteen bits.
 */
namespace MinoLix.Game
{
	public enum SelectMask
	{
		Disable = 0,
		Furniture = 1,
		Light = 2,
		Group = 4,
		WinDoor = 16,
		DropCeiling = 32,
		ObjGroup = 64,
		Cupboard = 128,
		All = 65535
	}
}
