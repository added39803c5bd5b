/*
 * One skirting board piece placed along a room wall segment. SpawnSkirtingLine centres the piece
 * on a 2D segment at board height and stretches it along X to the segment length.
 * AdjustSkirtingLine turns the piece to face opposite the segment normal. Once the mesh exists,
 * OnMeshInited applies the stored Material and puts the mesh on the SkirtingLine layer.
 */
using System;
using UnityEngine;

using MinoLix.Game.Themes;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;



namespace MinoLix.Game
{
	public class SkirtingLine : Object3D
	{
		public SkirtingLine() : base() {}

		public override void OnMeshInited(GameObject obj)
		{
			base.OnMeshInited(obj);
			if (Material != null)
			{
				Object3DMaterialChange change = new Object3DMaterialChange(this, 0);
				change.ChangeObj3DMaterial(Material);
			}
			GameObject meshObject = GetMeshObject();
			if (meshObject != null)
			{
				meshObject.layer = LayerMask.NameToLayer("SkirtingLine");
			}
		}

		public EmMaterial Material { get; set; }

		/// <summary>
		/// Also writes the material to the owning floor's SkirtingLineMat, which
		/// GenerateOneSkirtingLine hands to each new piece. A null material returns false and
		/// changes nothing.
		/// </summary>
		public override bool ChangeMaterial ( EmMaterial mat, object data = null )
		{
			if ( mat == null )
				return false;

			base.ChangeMaterial ( mat, data );
			
			Room room = GetOwner<Room>();
			if ( room != null )
			{
				Floor floor = room.GetOwner<Floor>();
				if ( floor != null && floor.SkirtingLineMat != mat )
				{
					floor.SkirtingLineMat = mat;
				}
			}

			return true;
		}


		public void AdjustSkirtingLine(Vector3 vNormal)
		{
			GetTransform().forward = CGMath.Vector2ToVector3(-vNormal, 0);
		}

		public static SkirtingLine SpawnSkirtingLine(MinoLix.Game.HouseManager.Room room, Segment2D seg2D)
		{
			string strAssetPath = SkirtingLineOperation.Instance().GetAssetPath();
			if (String.IsNullOrEmpty(strAssetPath))
				return null;
			Vector3 vSize = SkirtingLineOperation.Instance().SkirtingLineSize;
			Vector2 vPos = (seg2D.m_vStart + seg2D.m_vEnd) * 0.5f;
			// The centre sits half the board height above the floor start, 0.06 for the default
			// height of 0.12. A segment of length 2.5 gives a scale of (2.5, 1, 1).
			float fHeight = room.GetOwner<Floor>().GetStartHeight() + vSize.y * 0.5f;
			Vector3 vPosition = CGMath.Vector2ToVector3(vPos, fHeight);
			float length = seg2D.GetLength();
			Vector3 vScale = new Vector3(length, 1, 1);
			
			return (SkirtingLine)Spawn<SkirtingLine>(room, strAssetPath, vSize, vPosition, Quaternion.identity, vScale, null, PlaceType.Unmovable);
		}
	}
}
