/*
 * Has one member, Init, which equals the default value 0.
 */
namespace wgModule.wgBSP
{
	public enum EStruct_Init
	{
		Init = 0,
	}
}
