using UnityEngine;

namespace Sellelia.SabreCSG
{
	/// <summary>
	/// Represents a result from a Raycast intersection.
	/// </summary>
	public struct PolygonRaycastHit
	{
		/// <summary>
		/// Position of the raycast result (world space)
		/// </summary>
		public Vector3 Point;
		/// <summary>
		/// Normal of the polygon at the raycast result. May not represent the final normal of built geometry
		/// </summary>
		public Vector3 Normal;
		/// <summary>
		/// Distance from the raycast origin
		/// </summary>
		public float Distance;
		/// <summary>
		/// Which GameObject did the raycast involve (be it a builder or built static geometry)
		/// </summary>
		public GameObject GameObject;
		/// <summary>
		/// Polygon that was intersected by the raycast
		/// </summary>
		public Polygon Polygon;
	}
}
