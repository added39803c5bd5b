/*
 * Picks how a texture is mapped: half, full or by distance.
 */
namespace wgModule.wgBSP
{
	public enum TextureMapping
	{
		Half = 0,
		Full,
		Distance,

	}
}
