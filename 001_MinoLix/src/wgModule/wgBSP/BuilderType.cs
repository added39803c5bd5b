/*
 * Lists the shapes a BSP builder can generate, from cubes to stairs.
 */
namespace wgModule.wgBSP
{
	public enum BuilderType
	{
		Cube,
		PolygonalVolume,
		Cone,
		Cylinder,
		Sphere,
		LinearStair,
		SpiralStair,
		CurvedStair,
	}
}
