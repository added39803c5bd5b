namespace PritaDex.Exporter
{
    /// <summary>
    /// A texture of a scene: the file name it is exported under and its pixels.
    /// </summary>
    public struct TGAFILE
    {
        public FILEINFO file;
        public TGADATA data;
    }
}
