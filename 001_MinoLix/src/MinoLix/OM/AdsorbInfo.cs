namespace MinoLix.OM
{
    /// <summary>
    /// What a point being drawn snapped to in OperationLayer.AdjustPoint: the segment it landed
    /// on, the vertex it lines up with horizontally (same y) and vertically (same x), and whether
    /// the point may be used (false when it falls back on the fixed first point).
    /// </summary>
    public class AdsorbInfo
    {
        public Segment AdsorbSeg = null;
        public OperationVertex HorOpPoint = null;
        public OperationVertex VerOpPoint = null;
        public bool bValid = true;

        /// <summary>
        /// Nothing snapped; valid.
        /// </summary>
        public AdsorbInfo()
        {
        }

        public AdsorbInfo(Segment seg, OperationVertex horOpPoint, OperationVertex verOpPoint, bool bIsValid)
        {
            AdsorbSeg = seg;
            HorOpPoint = horOpPoint;
            VerOpPoint = verOpPoint;
            bValid = bIsValid;
        }
    }
}
