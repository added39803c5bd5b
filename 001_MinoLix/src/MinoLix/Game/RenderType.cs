/*
 * Selects one of two render backends, Vray or Hray, by name.
 */
namespace MinoLix.Game
{
	public enum RenderType
	{
		Vray,
		Hray
	}
}
