namespace MinoLix.TileSpace
{
    /// <summary>
    /// The sides of a tile: its thickness in meters and the material slot of its edges.
    /// </summary>
    public class SideData
    {
        public float Height { get; set; }

        public int MatIdx { get; set; }

        public SideData Copy()
        {
            return new SideData { Height = Height, MatIdx = MatIdx };
        }
    }
}
