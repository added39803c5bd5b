namespace MinoLix.FloorTile
{
    /// <summary>
    /// A floor tile item picked for a border: its width and length in meters.
    /// </summary>
    public class FloorMatItem
    {
        public float Width { get; set; }

        public float Length { get; set; }
    }
}
