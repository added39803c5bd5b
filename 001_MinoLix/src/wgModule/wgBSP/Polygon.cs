/*
 * Serializable polygon data for brushes: vertices paired with texture coordinates, the plane they
 * lie in, and material fields exposed read-only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace wgModule.wgBSP
{
	[Serializable]
	public struct Vertex
	{
		public Vector3 point;
		public Vector2 uv;

		/// <summary>
		/// inUV is a Vector3; Unity's implicit conversion to Vector2 drops its z.
		/// </summary>
		public Vertex(Vector3 vert, Vector3 inUV)
		{
			this.point = vert;
			this.uv = inUV;
		}
	}

	[Serializable]
	public class Polygon
	{
		public int PolyFlag => this.m_PolyFlag;
		public int MaterialId => this.m_MaterialId;
		public string MaterialName => this.m_MaterialName;
		public TexcoordMeatureType MeatureType => m_TexcoordMeatureType;
		/// <summary>
		/// Returns a fresh copy each call, so edits to the list do not reach the polygon.
		/// </summary>
		public List<Vertex> Vertices => new List<Vertex>(this.m_Vertices);
		public Plane Plane => this.m_Plane;

		public Polygon(Vector3[] vertices, Vector3 normal, Vector2[] uvs, TexcoordMeatureType eType)
		{
			// Points and uvs are paired by index only when both are non-empty and equal in length;
			// e.g. 4 points with 3 uvs give no vertices and a default plane.
			if (vertices != null && vertices.Length != 0 && uvs != null && uvs.Length == vertices.Length)
			{
				List<Vertex> vertList = new List<Vertex>(vertices.Length);
				for (int index = 0; index < vertices.Length; index++)
				{
					vertList.Add(new Vertex(vertices[index], uvs[index]));
				}
				this.m_Vertices = vertList.ToArray();
				// The plane runs through the first vertex with the given normal.
				this.m_Plane = new Plane(normal, this.m_Vertices[0].point);
			}
			else
			{
				this.m_Vertices = new Vertex[0];
				this.m_Plane = new Plane();
			}

			m_TexcoordMeatureType = eType;
		}

		[SerializeField]
		int m_PolyFlag;
		[SerializeField]
		int m_MaterialId;
		[SerializeField]
		string m_MaterialName;
		[SerializeField]
		TexcoordMeatureType m_TexcoordMeatureType;
		[SerializeField]
		Vertex[] m_Vertices;
		[SerializeField]
		Plane m_Plane;
	}
}
