/*
 * Tells whether a segment is a straight normal one or a curved one.
 */
namespace MinoLix.OM
{
	public enum SegmentStructType
	{
		Normal,
		Curver,
	}
}
