using UnityEngine;

namespace MinoLix.Game.wgBSP
{
	/// <summary>
	/// Each callback receives a newly created face. It may overwrite that face's uv mode, smoothing
	/// mask, material and flags through the ref parameters.
	/// </summary>
	public interface IPolyFlagsSetter
	{
		bool OnBottomCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName);
		bool OnTopCreated(Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName);
		bool OnSideCreated(int nIndex, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName);
	}

	/// <summary>
	/// These values are sparse and differ from MinoLix.Game.PolygonFlag for the same names. For
	/// example, Floor is 1 here but 6 there, so the two enums do not cast into each other.
	/// </summary>
	internal enum PolygonFlags
	{
		Floor = 1,
		Ceiling = 2,
		Wall = 3,
		OuterFloor = 6,
		OuterCeiling = 7,
		OuterWall = 8,
		WallHole_Bottom = 11,
		WallHole_Back = 12,
		WallHole_Top = 13,
		WinDoorHole_Bottom = 16,
		RailHole = 21,
		DropCeiling_Bottom = 26,
		DropCeiling_Side = 27,
		Area_Top = 36,
		Area_Side = 37,
		Flue = 46
	}
}
