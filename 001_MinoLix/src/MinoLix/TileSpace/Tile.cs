/*
 * Holds one tile as textured pieces (TileCompose) and gap outlines (TileGap) that follow the
 * tile's position. SetPosition passes V2Pos minus V2Center to every piece and gap as its offset.
 * Rotate turns them about V2Center. ClipInPolygon trims or splits them against an outline with the
 * GPC wrapper. Build3D turns what remains into child Unity objects under one root, which DeleteMe
 * destroys.
 */
using System;
using System.Collections.Generic;
using PritaDex.OM.GPCWrapper;
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.TileSpace
{
	/// <summary>
	/// 瓦片数据
	/// 坐标系：二维，向上为正，向右为正
	/// </summary>
	public class Tile 
	{
		/// <summary>
		/// 贴片在瓦片坐标系下的坐标
		/// </summary>
		public Vector2 V2Pos { get; private set; }

		/// <summary>
		/// 瓦片中心在瓦片坐标系下的坐标
		/// </summary>
		public Vector2 V2Center { get; set; }
		
		/// <summary>
		/// Rebuilt on every GetBoundBox call, so it follows moves, rotations and the angle argument.
		/// </summary>
		private List<Vector2> m_BoundBox = null;

		/// <summary>
		/// 材质数据
		/// </summary>
		private MatData m_matData;

		/// <summary>
		/// 对应的Unity物体引用
		/// </summary>
		public GameObject U3DObject { get; set; }

		/// <summary>
		/// 子贴片数据
		/// </summary>
		public List<TileCompose> TileComposes { get; set; }
		
		/// <summary>
		/// Gap outlines drawn with one shared material tinted by GapColor; may be null, and the
		/// methods below skip it when it is.
		/// </summary>
		public List<TileGap> TileGaps { get; set; }

		public Color GapColor { get; set; }
		
		public bool IsDirty { get; set; }
		/// <summary>
		/// V2Center's components act as half-width and half-height around V2Pos, and fExt pads each
		/// side; corners are ordered top-left, top-right, bottom-right, bottom-left. A non-zero
		/// angle maps the position with TransferOfAxis and maps the corners back with the negated
		/// angle. Example at angle 0: V2Pos (2,3), V2Center (0.5,0.5) and fExt 0.1 give (1.4,3.6),
		/// (2.6,3.6), (2.6,2.4), (1.4,2.4).
		/// </summary>
		public List<Vector2> GetBoundBox(float fCoorRotAngle,float fExt =0.1f)
		{
			m_BoundBox = null;
			if (m_BoundBox == null)
			{
				m_BoundBox = new List<Vector2>();
				Vector2 vPos = V2Pos;
				if (fCoorRotAngle != 0)
				{
					List<Vector2> vs = new List<Vector2>();
					vs.Add(vPos);
					vPos = CGMath.TransferOfAxis(vs, fCoorRotAngle)[0];
				}

				float xExt = V2Center.x;
				float yExt = V2Center.y;

				Vector2 vs0 = new Vector2(vPos.x - xExt -fExt, vPos.y + yExt +fExt);
				Vector2 vs1 = new Vector2(vPos.x + xExt +fExt, vs0.y);
				Vector2 vs2 = new Vector2(vs0.x, vPos.y - yExt -fExt);
				Vector2 vs3 = new Vector2(vs1.x, vs2.y);
				List<Vector2> bounds = new List<Vector2>();
				bounds.Add(vs0);
				bounds.Add(vs1);
				bounds.Add(vs3);
				bounds.Add(vs2);
				if (fCoorRotAngle != 0)
				{
					bounds = CGMath.TransferOfAxis(bounds, -fCoorRotAngle);
				}
				m_BoundBox = bounds;
			}
			return m_BoundBox;
		}

		/// <summary>
		/// 克隆一个贴片对象
		/// 对应的Unity对象不会被克隆
		/// </summary>
		/// <returns></returns>
		public Tile Copy()
		{
			// Pieces and gaps are deep-copied through their own Copy, while MatData is shared by
			// reference.
			var tile = new Tile();
			tile.V2Pos = V2Pos;
			tile.V2Center = V2Center;
			tile.MatData = MatData;
			tile.GapColor = GapColor;
			if (TileComposes != null)
			{
				tile.TileComposes = new List<TileCompose>();
				for (var i = 0; i < TileComposes.Count; i++)
				{
					tile.TileComposes.Add(TileComposes[i].Copy());
				}
			}

			if (TileGaps != null)
			{
				tile.TileGaps = new List<TileGap>();
				for (int i = 0; i < TileGaps.Count; i++)
				{
					tile.TileGaps.Add(TileGaps[i].Copy());
				}
			}
			return tile;
		}

		/// <summary>
		/// 裁剪贴片
		/// </summary>
		/// <returns></returns>
		public bool ClipInPolygon(List<Vector2> polygonVertices, GpcOperation clipOpe = GpcOperation.Intersection)
		{
			// Expects TileComposes to be non-null. A piece whose clipped result has no outer
			// contour is destroyed and removed, and i steps back so the element that slid into its
			// slot is not skipped.
			Polygon result = null;
			var polygonWorld = new Polygon();
			polygonWorld.AddContour(new VertexList(polygonVertices.ToArray()), false);
			for (var i = 0; i < TileComposes.Count; i++)
			{
				var nPoly = new Polygon();
				result = TileComposes[i].WorldPoly.Copy();
				result = result.Clip(clipOpe, polygonWorld);
				if (result.Contour == null || result.Contour.Length == 0 || result.NofNoHoleContour == 0)
				{
					TileComposes[i].DeleteMe();
					TileComposes.RemoveAt(i);
					i--;
				}
				else
				{
					var nofNoHoleContour = result.NofNoHoleContour;
					for (var j = 0; j < nofNoHoleContour; j++)
					{
						// The first outer contour plus every hole of the result replaces this
						// piece's polygon. Each further outer contour goes to an appended copy,
						// which this loop later reaches and clips again, so a piece cut into two
						// islands becomes two pieces.
						if (j == 0)
						{
							nPoly.AddContour(new VertexList(result.GetContourNotHole(j)), false);
							var nofHoleContour = result.NofHoleContour;
							if (nofHoleContour > 0)
							{
								for (var k = 0; k < nofHoleContour; k++)
								{
									nPoly.AddContour(new VertexList(result.GetContourHole(k)), true);
								}
							}

							TileComposes[i].WorldPoly = nPoly;
						}
						else
						{
							var nPolyClone = new Polygon();
							var tmpCom = TileComposes[i].Copy();
							nPolyClone.AddContour(new VertexList(result.GetContourNotHole(j)), false);
							var nofHoleContour = result.NofHoleContour;
							if (nofHoleContour > 0)
							{
								for (var k = 0; k < nofHoleContour; k++)
								{
									nPolyClone.AddContour(new VertexList(result.GetContourHole(k)), true);
								}
							}

							tmpCom.WorldPoly = nPolyClone;
							TileComposes.Add(tmpCom);
						}
					}
				}
			}
			// No piece survived, so gaps are cleared and false reports that the tile is gone.
			if (TileComposes.Count == 0)
			{
				if (TileGaps != null)
				{
					TileGaps.Clear();
				}
				return false;
			}

			for (var i = 0; TileGaps != null && i < TileGaps.Count; i++)
			{
				result = new Polygon();
				var worldV = TileGaps[i].WorldVertexs;
				result.AddContour(new VertexList(worldV.ToArray()), false);
				result = result.Clip(clipOpe, polygonWorld);
				if (result.Contour == null || result.Contour.Length == 0)
				{
					TileGaps[i].DeleteMe();
					TileGaps.RemoveAt(i);
					i--;
				}
				else
				{
					// Gaps keep only outer outlines. worldV is a copy taken from WorldVertexs; it
					// is refilled here and written back through UpdateW2LVertexs, which rederives
					// the local vertices.
					worldV.Clear();
					//存储外边界
					worldV.AddRange(result.GetContourNotHole(0));
					if (result.NofNoHoleContour > 1)
					{
						// Extra outer contours become new gap copies appended to the list, so this
						// loop also visits and clips them later.
						for (var j = 1; j < result.NofContours; j++)
						{
							if (result.ContourIsHole[j] == false)
							{
								var gap = TileGaps[i].Copy();
								var list = new List<Vector2>();
								list.AddRange(result.GetContour(j));
								gap.UpdateW2LVertexs(list);
								TileGaps.Add(gap);
							}
						}
					}
					TileGaps[i].UpdateW2LVertexs(worldV);
				}
			}
			return true;
		}
		
		/// <summary>
		/// 设置贴片位置，会自动计算偏移量并设置给子图片
		/// </summary>
		/// <param name="vPos"></param>
		public void SetPosition(Vector2 vPos)
		{
			// With V2Center (0.5,0.5) and vPos (3,2) the offset is (2.5,1.5), so a local vertex
			// (0,0) lands at world (2.5,1.5).
			V2Pos = vPos;
			var offset = vPos - V2Center;
			if (TileComposes != null)
			{
				for (var i = 0; i < TileComposes.Count; i++)
				{
					TileComposes[i].SetOffset(offset);
				}
			}

			if (TileGaps != null)
			{
				for (var i = 0; i < TileGaps.Count; i++)
				{
					TileGaps[i].SetL2WOffset(offset);
				}
			}
		}

		/// <summary>
		/// 释放掉自己
		/// 会释放掉对应的子贴片并释放掉自身的Unity对象
		/// </summary>
		public void DeleteMe()
		{
			// Child Unity objects are destroyed before the root, and both lists become null so
			// later null checks skip them.
			if (TileComposes != null)
			{
				for (var i = 0; i < TileComposes.Count; i++)
				{
					TileComposes[i].DeleteMe();
				}
			}

			if (TileGaps != null)
			{
				for (var i = 0; i < TileGaps.Count; i++)
				{
					TileGaps[i].DeleteMe();
				}
			}

			GameObject.DestroyImmediate(U3DObject);
			TileComposes = null;
			TileGaps = null;
		}
		
		/// <summary>
		/// 创建并生成新的3D模型
		/// 该方法会创建新的Unity对象并返回
		/// </summary>
		/// <returns></returns>
		public GameObject Build3D(string pId)
		{
			if (string.IsNullOrEmpty(pId))
			{
				pId = Guid.NewGuid().ToString();
			}
			U3DObject = new GameObject();
			U3DObject.name = "Tile";
			// Children built at the origin keep their world place when parented. Moving the root
			// from V2Center to V2Pos therefore leaves them at V2Pos minus V2Center, the same
			// offset SetPosition uses; with the numbers above they end at (2.5,0,1.5).
			U3DObject.transform.position = new Vector3(V2Center.x, 0, V2Center.y);
			if (TileComposes != null)
			{
				for (var i = 0; i < TileComposes.Count; i++)
				{
					// MatData must be set, and each piece's MatIdx must be in range of MatInfos.
					TileComposes[i].Mat = MatData.MatInfos[TileComposes[i].MatIdx].Material.material;
					var matObj = TileComposes[i].Build3D(Guid.NewGuid().ToString());
					matObj.transform.SetParent(U3DObject.transform);
				}
			}

			if (TileGaps != null)
			{
				// One instantiated copy is shared by all gaps of this tile, so tinting it with
				// GapColor leaves the default material unchanged.
				var gapMat = GameObject.Instantiate(DefaultProperty.GAP_MATERIAL.material);
				gapMat.name = "GapMaterial-"+ pId;
				gapMat.color = GapColor;
				for (var i = 0; i < TileGaps.Count; i++)
				{
					TileGaps[i].Mat = gapMat;
					var matObj = TileGaps[i].Build3D(Guid.NewGuid().ToString());
					matObj.transform.SetParent(U3DObject.transform);
				}
			}

			U3DObject.transform.position = new Vector3(V2Pos.x, 0, V2Pos.y);
			return U3DObject;
		}

		/// <summary>
		/// 克隆出Unity对象
		/// 贴片对象会只克隆出Unity对象
		/// </summary>
		/// <param name="template"></param>
		/// <returns></returns>
		public GameObject Clone3D(GameObject template)
		{
			// Only the root comes from the template; pieces and gaps get no new Unity objects
			// here.
			U3DObject = GameObject.Instantiate(template);
			U3DObject.transform.position = new Vector3(V2Pos.x, 0, V2Pos.y);
			return U3DObject;
		}

		public void Rotate(float angle)
		{
			if (TileComposes != null)
			{
				for (var i = 0; i < TileComposes.Count; i++)
				{
					TileComposes[i].Rotate(angle, V2Center);
				}
			}

			if (TileGaps != null)
			{
				for (var i = 0; i < TileGaps.Count; i++)
				{
					TileGaps[i].Rotate(angle, V2Center);
				}
			}
		}

		public void PostionAmend(Vector2 vector)
		{
			// Reapplying SetPosition shifts every child offset by the same vector.
			V2Pos += vector;
			SetPosition(V2Pos);
		}
	
		/// <summary>
		/// 获取材质数据
		/// </summary>
		public MatData MatData
		{
			get{ return m_matData; }
			set{ m_matData = value; }
		}
	}
	
}
