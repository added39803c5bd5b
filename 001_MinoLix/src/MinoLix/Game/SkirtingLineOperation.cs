/*
 * Builds skirting boards for the walls of the current floor or of one room. For each wall it
 * enables temporary box colliders on the doors, windows, concave holes and rails reported for that
 * wall. It then casts rays along each face's base line at board height to find where those objects
 * cut it. One board is spawned per free stretch through a coroutine queue, and the colliders are
 * turned off again. A dirty flag defers full rebuilds until AutoCreateAllSkirtingLines runs, and
 * m_OnlyRoom limits a build to one room's faces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;

namespace MinoLix.Game
{
	/// <summary>
	/// Holds the windows and doors, wall holes and rails the floor reports for one wall, collected
	/// once per wall during a build.
	/// </summary>
	public class ObjectsOnWall
	{
		public Wall wall;
		public List<MinoLix.Game.WinDoor.WinDoorBase> winDoorBases = new List<MinoLix.Game.WinDoor.WinDoorBase>();
		public List<WallHole> wallHoles = new List<WallHole>();
		public List<Rail> rails = new List<Rail>();

		public ObjectsOnWall(Wall wall)
		{
			Floor floor = wall.GetOwner<Floor>();
			this.wall = wall;
			winDoorBases = floor.GetWinDoors(wall);
			wallHoles = floor.GetWallHoles(wall);
			rails = floor.GetRails(wall);
		}
	}

	public class SkirtingLineOperation : Sington<SkirtingLineOperation>
	{
		private bool m_bDirty = false;

		/// <summary>
		/// Non-null only during CreateRoomSkirtingLines, and while set, faces owned by other rooms
		/// are skipped.
		/// </summary>
		private Room m_OnlyRoom = null;

		private string m_AssetPath;

		//墙瓦的大小
		private Vector3 m_SkirtingLineSize = new Vector3(1.0f, 0.12f, 0.018f);

		//同时创建瓦线的数量
		CoroutineQueue m_AyncLoads = new CoroutineQueue(3);

		public Vector3 SkirtingLineSize
		{
		    get{	return m_SkirtingLineSize;	}
		}

		/// <summary>
		/// The path is looked up once and cached, and an empty result is looked up again on the
		/// next call.
		/// </summary>
		public string GetAssetPath()
		{
			if (String.IsNullOrEmpty(m_AssetPath))
				m_AssetPath = MinoLix.FilePathMgr.FilePathManager.GetStreamingAssetPath(DefaultProperty.SKIRTINGLINE_PATH);
				
			return m_AssetPath;
		}

		/// <summary>
		/// 如果需要的话就创建再瓦线
		/// </summary>
		public void AutoCreateAllSkirtingLines()
		{
			// Several MarkDirty calls between checks lead to a single rebuild.
			if (m_bDirty == true)
			{
				CreateAllSkirtingLines();
				m_bDirty = false;
			}
		}

		/// <summary>
		/// 标记需要更新
		/// </summary>
		public void MarkDirty()
		{
			m_bDirty = true;
		}

		/// <summary>
		/// 清除协程队列
		/// </summary>
		public void ClearCoroutineQueue()
		{
			m_AyncLoads.Reset();
		}

		/// <summary>
		/// 创建所有的瓦线
		/// </summary>
		private void CreateAllSkirtingLines()
		{
			Floor floor = MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor();
			if (floor == null)
				return;
			// Old boards are destroyed and the queue is reset first so pieces and pending spawns
			// from the previous pass don't pile up with the new ones.
			floor.DestroySkirtintLines();
			ClearCoroutineQueue();
			List<MinoLix.Game.HouseManager.Wall> walls = floor.GetWalls();
			CreateSkirtingLinesByWalls(walls);
			return;
		}

		private void CreateSkirtingLinesByWalls(List<Wall> walls)
		{
			for (int i = 0; i < walls.Count; ++i)
			{
				Wall wall = walls[i];
				ObjectsOnWall objsOnWall = new ObjectsOnWall(wall);
				// The colliders must be enabled before the ray tests in GenerateSkirtingLines, and
				// they are switched off after every face of this wall is done.
				CreateObjsOnWallTempBox(objsOnWall);
				List<FaceInfo> faceInfos = wall.GetFaceInfos();
				for (int j = 0; j < faceInfos.Count; ++j)
				{
					FaceInfo faceInfo = faceInfos[j];
					// Faces with AllowCreateSkirtingLine false get no board, which keeps a room
					// cleared by DeleteRoomSkirtingLines bare through later full rebuilds.
					if (!faceInfo.AllowCreateSkirtingLine || (m_OnlyRoom != null && faceInfo.m_Owner != m_OnlyRoom))
					{
						continue;
					}
					Vector3 vNormal = faceInfo.m_vNormal;
					//知道法线方向找到2D墙的基准线
					Segment2D seg2D = wall.GetSegment2D(CGMath.Vector3ToVector2(vNormal).normalized);
					if (seg2D != null)
					{
						GenerateSkirtingLines(seg2D, objsOnWall, faceInfo);
					}
				}
				ClearObjsOnWallTempBox(objsOnWall);
			}
		}

		private void CreateObjsOnWallTempBox(ObjectsOnWall objsOnWall)
		{
			for (int i = 0; i < objsOnWall.winDoorBases.Count; ++i)
			{
				CreateTempBoxCollider(objsOnWall.wall.GetThickness(), objsOnWall.winDoorBases[i]);
			}
			for (int i = 0; i < objsOnWall.wallHoles.Count; ++i)
			{
				// Convex holes get no collider, so they never split the board.
				if (!objsOnWall.wallHoles[i].IsConvex())
					CreateTempBoxCollider(objsOnWall.wall.GetThickness(), objsOnWall.wallHoles[i]);
			}
			for (int i = 0; i < objsOnWall.rails.Count; ++i)
			{
				CreateTempBoxCollider(objsOnWall.wall.GetThickness(), objsOnWall.rails[i]);
			}
		}

		private void ClearObjsOnWallTempBox(ObjectsOnWall objsOnWall)
		{
			for (int i = 0; i < objsOnWall.winDoorBases.Count; ++i)
			{
				CloseBoxCollider(objsOnWall.winDoorBases[i]);
			}
			for (int i = 0; i < objsOnWall.wallHoles.Count; ++i)
			{
				if (!objsOnWall.wallHoles[i].IsConvex())
					CloseBoxCollider(objsOnWall.wallHoles[i]);
			}
			for (int i = 0; i < objsOnWall.rails.Count; ++i)
			{
				CloseBoxCollider(objsOnWall.rails[i]);
			}
		}
		
		/// <summary>
		/// The point list is the start, then the hit points in entry/exit pairs, then the end, so
		/// consecutive pairs are free stretches. For example, start 0, an opening from 1 to 2 and
		/// end 4 give (0,1) and (2,4). With objects on the wall but no hits, one full board is made
		/// unless a low door, window or rail blocks it.
		/// </summary>
		private void GenerateSkirtingLines(Segment2D seg2D, ObjectsOnWall objsOnWall, FaceInfo faceInfo)
		{
			bool bCreate = true;
			List<Vector2> lstPoints = new List<Vector2>();
			if (objsOnWall.winDoorBases.Count > 0 || objsOnWall.wallHoles.Count > 0 || objsOnWall.rails.Count > 0)
			{
				lstPoints = RayTest(CGMath.Vector2ToVector3(seg2D.m_vStart, GetSkirtingLineStartPositionY()), CGMath.Vector2ToVector3(seg2D.m_vEnd, GetSkirtingLineStartPositionY()));
				if (lstPoints.Count <= 0)
				{
					bCreate = CanCreateSkirtlineByObjectsOnWall(objsOnWall);
				}
			}
			if (bCreate)
			{
				List<Vector2> lstPointsTemp = new List<Vector2>();
				lstPointsTemp.Add(seg2D.m_vStart);
				if (lstPoints.Count > 0)
					lstPointsTemp.AddRange(lstPoints);
				lstPointsTemp.Add(seg2D.m_vEnd);
				GenerateSkirtingLinesByPoints(lstPointsTemp, faceInfo);
			}
		}

		private bool CanCreateSkirtlineByObjectsOnWall(ObjectsOnWall objsOnWall)
		{
			for (int i = 0; i < objsOnWall.winDoorBases.Count; ++i)
			{
				// An object whose position is less than 0.03 above the board centre height blocks
				// the whole face. With floor start 0 the limit is 0.06 + 0.03 = 0.09.
				if (objsOnWall.winDoorBases[i].GetPosition().y < GetSkirtingLineStartPositionY() + 30 * 0.001f)
				{
					Debug.LogWarning(objsOnWall.wall.GetName() + " can't generate skirting line!");
					return false;
				}
			}
			for (int i = 0; i < objsOnWall.rails.Count; ++i)
			{
				if (objsOnWall.rails[i].GetPosition().y < GetSkirtingLineStartPositionY() + 30 * 0.001f)
				{
					Debug.LogWarning(objsOnWall.wall.GetName() + " can't generate skirting line!");
					return false;
				}
			}
			return true;
		}
		private void GenerateSkirtingLinesByPoints(List<Vector2> lstPoints, FaceInfo faceInfo)
		{
			// Create step by step;
			
			if (lstPoints.Count > 0 && lstPoints.Count % 2 == 0)
			{
				for (int i = 0; i < lstPoints.Count; i += 2)
				{
					Segment2D seg2D = new Segment2D(lstPoints[i], lstPoints[i + 1]);
					// Stretches of 0.01 or shorter are dropped, for example when an opening starts
					// right at the wall end.
					if (seg2D.GetLength() > 0.01f)
						m_AyncLoads.Run(GenerateOneSkirtingLineByCoroutine(seg2D, faceInfo), SingtonWithComponent<SystemManager>.Instance().StartCoroutine);
				}
			}
		}
		/// <summary>
		/// Wraps the synchronous spawn in a coroutine so it can run through m_AyncLoads on
		/// SystemManager.
		/// </summary>
		private IEnumerator GenerateOneSkirtingLineByCoroutine(Segment2D seg2D, FaceInfo faceInfo)
		{
			GenerateOneSkirtingLine(seg2D, faceInfo);
			yield break;
		}
		private void GenerateOneSkirtingLine(Segment2D seg2D, FaceInfo faceInfo)
		{
			Room room = faceInfo.m_Owner;

			SkirtingLine skirtingLine = SkirtingLine.SpawnSkirtingLine(room, seg2D);

			if (skirtingLine != null)
			{
				skirtingLine.AdjustSkirtingLine(seg2D.GetNormal());
				
				Floor floor = room.GetOwner<Floor>();
				// Stores the floor's current skirting material on the piece, and OnMeshInited
				// applies it when it runs.
				skirtingLine.Material = floor.SkirtingLineMat;
				
				room.AddSkirtingLine(skirtingLine);
			}
		}
		private void CloseBoxCollider(Object3D obj)
		{
			if (obj != null)
			{
				GameObject rootObj = obj.GetRoot();
				if (rootObj == null)
				{
					Debug.LogError(obj.GetName() + " Root is Null!");
					return;
				}
				// Only disables the collider, so a collider added earlier is reused by
				// CreateTempBoxCollider on the next build.
				rootObj.GetComponent<BoxCollider>().enabled = false;
			}
		}
		/// <summary>
		/// Depth is wall thickness plus 0.1 so the box reaches past both wall faces where the rays
		/// run. Rails get world-sized dimensions, size times scale. Other objects stay in local
		/// units, with depth divided by the Z scale: thickness 0.2 and Z scale 2 give 0.15 locally
		/// and 0.3 in the world. The centre is raised by half the height so the box sits above the
		/// object's origin.
		/// </summary>
		private void CreateTempBoxCollider(float wallThickness, Object3D obj)
		{
			if (obj != null && obj.GetSpawnInfo() != null && obj.GetRoot() != null)
			{
				GameObject rootObj = obj.GetRoot();
				BoxCollider boxCollider = rootObj.GetComponent<BoxCollider>();
				if (boxCollider == null)
				{
					boxCollider = rootObj.AddComponent<BoxCollider>();
				}
				SpawnInfo spawnInfo = obj.GetSpawnInfo();
				Vector3 vSize = spawnInfo.GetSize();
				Vector3 vScale = spawnInfo.GetScale();
				if (obj is Rail)
				{
					boxCollider.size = new Vector3(
						vSize.x * vScale.x,
						vSize.y * vScale.y,
						wallThickness + 100 * 0.001f);
					boxCollider.center = new Vector3(0, vSize.y * vScale.y / 2, 0);
				}
				else
				{
					boxCollider.size = new Vector3(
						vSize.x,
						vSize.y,
						(wallThickness + 100 * 0.001f) / vScale.z);
					boxCollider.center = new Vector3(0, vSize.y / 2, 0);
				}
				
				boxCollider.enabled = true;
			}
		}
		/// <summary>
		/// Casts forward and backward along the line, each ray extended 0.12 past both ends.
		/// Forward hits are taken as entry points and backward hits as exit points, paired by
		/// index, and all points are then sorted by distance from the start. If the two hit counts
		/// differ, no points are returned.
		/// </summary>
		private List<Vector2> RayTest(Vector3 vStart, Vector3 vEnd)
		{
			Vector3 vDir = (vEnd - vStart).normalized;
			vStart -= vDir * 0.12f;
			vEnd += vDir * 0.12f;
			RaycastHit[] aHits = Physics.RaycastAll(
				new Ray(vStart, vEnd - vStart), 
				Vector3.Distance(vStart, vEnd),
				LayerMask.GetMask(new string[] { "SkirtingLineCheck" } ));
			RaycastHit[] aReHits = Physics.RaycastAll(
				new Ray(vEnd, vStart - vEnd), 
				Vector3.Distance(vStart, vEnd),
				LayerMask.GetMask(new string[] { "SkirtingLineCheck" } ));
			List<Vector2> points = new List<Vector2>();
			if (aHits.Length == aReHits.Length && aHits.Length != 0)
			{
				for (int i = 0; i < aHits.Length; ++i)
				{
					points.Add(CGMath.Vector3ToVector2(aHits[i].point));
					points.Add(CGMath.Vector3ToVector2(aReHits[i].point));
				}
				// Sort points by the distance from vStart
				points.Sort((Vector2 v1, Vector2 v2) => {return Vector2.Distance(CGMath.Vector3ToVector2(vStart), v1).CompareTo(Vector2.Distance(CGMath.Vector3ToVector2(vStart), v2));});
			}
			return points;
		}

		/// <summary>
		/// Height of the board centre on the current floor, used both for the rays and for the
		/// blocking test.
		/// </summary>
		private float GetSkirtingLineStartPositionY()
		{
			return Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetStartHeight() + SkirtingLineSize.y * 0.5f;
		}

		/// <summary>
		/// Clears the flag on each of the room's faces, so later full rebuilds skip the room until
		/// CreateRoomSkirtingLines sets it again.
		/// </summary>
		public void DeleteRoomSkirtingLines(Room room)
		{
			room.DestroySkirtintLines();
			List<FaceInfo> faceInfos = room.GetFaceInfos();
			for (int i = 0; i < faceInfos.Count; ++i)
			{
				faceInfos[i].AllowCreateSkirtingLine = false;
			}
		}	

		/// <summary>
		/// Walks every wall of the room, but m_OnlyRoom keeps only this room's faces, and the
		/// finally block resets it even if building throws. Existing boards are not destroyed first
		/// here.
		/// </summary>
		public void CreateRoomSkirtingLines(Room room)
		{
			List<FaceInfo> faceInfos = room.GetFaceInfos();
			for (int i = 0; i < faceInfos.Count; ++i)
			{
				faceInfos[i].AllowCreateSkirtingLine = true;
			}
			List<MinoLix.Game.HouseManager.Wall> walls = room.GetWalls();
			m_OnlyRoom = room;
			try
			{
				CreateSkirtingLinesByWalls(walls);
			}
			finally
			{
				m_OnlyRoom = null;
			}
		}

		public void ChangeRoomSkirtingLineMats(EmMaterial mat)
		{
		}
	}

}
