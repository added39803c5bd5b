namespace MinoLix.TileSpace
{
    /// <summary>
    /// General parameters of a tile: its pave type, the name of a PaveStyle value.
    /// </summary>
    public class TileParamsData
    {
        public string Type { get; set; }

        public TileParamsData Copy()
        {
            return new TileParamsData { Type = Type };
        }
    }
}
