using System;

namespace PritaDex.OM
{
    /// <summary>
    /// A segment that the native layer reports as a circle curve (arc); CppOperationLayer wraps
    /// such segments in this type so callers can tell arcs apart by type.
    /// </summary>
    public class CppCircleCurve : CppSegment
    {
        public CppCircleCurve(IntPtr inst) : base(inst)
        {
        }
    }
}
