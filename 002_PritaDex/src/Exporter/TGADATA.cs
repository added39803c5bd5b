namespace PritaDex.Exporter
{
    /// <summary>
    /// An uncompressed 32-bit image: Width x Height pixels, Pixels in B, G, R, A order from the
    /// bottom row up, as a TGA file stores them.
    /// </summary>
    public struct TGADATA
    {
        public int Width;
        public int Height;
        public byte[] Pixels;
    }
}
