/*
 * Chooses whether texture coordinates are measured, fixed, or fixed and measured.
 */
namespace wgModule.wgBSP
{
	public enum TexcoordMeatureType
	{
		Measured = 0,
		Fixed ,
		FixedMeasured,
	}
}
