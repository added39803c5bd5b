namespace MinoLix.FloorTile
{
    /// <summary>
    /// Passes of the 2D drawing material that GLDraw.DrawTexture2D takes.
    /// </summary>
    public static class TextureDrawMode
    {
        /// <summary>
        /// The pass that samples the material's texture.
        /// </summary>
        public const int TextureMode = 1;
    }
}
