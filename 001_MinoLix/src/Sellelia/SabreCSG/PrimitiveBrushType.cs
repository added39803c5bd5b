/*
 * Lists the primitive shapes a CSG brush can be built from.
 */
using UnityEngine;

namespace Sellelia.SabreCSG
{
	public enum PrimitiveBrushType
	{
		Cube, Sphere, Cylinder, Prism, ThickSurface, Custom, IcoSphere
	}
}
