/*
 * Tags each polygon with its role in the built house, such as walls, floors, ceilings, holes,
 * areas and flues.
 */
namespace MinoLix.Game
{
	public enum PolygonFlag
	{
		None = 0,
		Wall = 1,
		OuterWall = 2,
		OuterWallSide = 3,
		OuterWallTop = 4,
		OuterWallBottom = 5,
		Floor = 6,
		OuterFloor = 7,
		DropCeiling = 8,
		Ceiling = 9,
		OuterCeiling = 10,
		CeilingSide = 11,
		WinDoorHole = 12,
		WallHole = 13,
		RailHole = 14,
		Area = 15,
		Cover = 16,
		Flue = 17,
		WallHoleBottom = 18,
		WinDoorHoleBottom = 19,
		/// <summary>
		/// Continues from 19 without explicit values, so SC_None is 20 and SC_OutCeiling is 26.
		/// </summary>
		SC_None,
		SC_Ceiling,
		SC_Indent,
		SC_CeilingSide,
		SC_CoveredEdge,
		SC_LampSide,
		SC_OutCeiling
	}
}
