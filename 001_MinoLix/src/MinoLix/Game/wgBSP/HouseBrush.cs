/*
 * A BSP brush that builds a polygonal volume from a stored outline and thickness and hands each
 * created face to a setter of type T. Init selects the polygonal volume builder, OnBuilderCreated
 * copies Vertices and Thickness into it, and OnPolygonCreated routes each face by name to the
 * setter's bottom, top or side handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using wgModule.wgBSP;

namespace MinoLix.Game.wgBSP
{
	public class HouseBrush<T> : Brush where T : IPolyFlagsSetter, new()
	{
		/// <summary>
		/// Both accessors copy the list, so editing a returned list or the one that was assigned
		/// does not change the brush.
		/// </summary>
		public List<Vector3> Vertices { get { return new List<Vector3>(m_Vertices); } set { m_Vertices = new List<Vector3>(value); } }
		public float Thickness { get { return m_Thickness; } set { m_Thickness = value; } }

		[SerializeField]
		private List<Vector3> m_Vertices = new List<Vector3>();
		[SerializeField]
		private float m_Thickness = 1.0f;

		private IPolyFlagsSetter m_Setter = new T();

		protected override void Init()
		{
			builderType = BuilderType.PolygonalVolume;
		}

		protected override bool OnBuilderCreated()
		{
			PolygonalVolumeBuilder buider = GetBuilder<PolygonalVolumeBuilder>();
			// Returns false when GetBuilder yields null, and the builder then gets no vertices or
			// height.
			if (buider == null) return false;
			buider.Vertices = Vertices;
			buider.Height = Thickness;
			return true;
		}

		const string TAG_TOP = "Top";
		const string TAG_BOTTOM = "Bottom";
		const string TAG_SIDE = "Side_";

		internal override bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
		{
			if (itemName == TAG_BOTTOM)
				return m_Setter.OnBottomCreated(normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId, ref polyFlags, ref materialName);
			else if (itemName == TAG_TOP)
				return m_Setter.OnTopCreated(normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId, ref polyFlags, ref materialName);
			else
			{
				int index;
				// A name such as Side_3 reaches OnSideCreated with index 3; names that match no
				// tag, or a Side_ name with a non-numeric suffix, fall through and return true
				// with the ref values untouched.
				if (itemName.StartsWith(TAG_SIDE) && int.TryParse(itemName.Substring(TAG_SIDE.Length), out index))
					return m_Setter.OnSideCreated(index, normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId, ref polyFlags, ref materialName);
			}
			return true;
		}
	}

}
