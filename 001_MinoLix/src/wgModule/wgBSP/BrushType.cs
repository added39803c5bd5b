/*
 * Add is 1 and Sub is 2, so the default 0 names no member.
 */
namespace wgModule.wgBSP
{
	public enum BrushType
	{
		Add = 1,
		Sub,
	}
}
