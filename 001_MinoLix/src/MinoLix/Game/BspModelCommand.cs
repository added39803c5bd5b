namespace MinoLix.Game
{
    /// <summary>
    /// One queued rebuild request of a BrushModel: whether the whole model is rebuilt, and the
    /// callback told when the build that served the request completes.
    /// </summary>
    public struct BspModelCommand
    {
        public bool bRebuild;
        public OnBspBuildComplete cbOnComplete;
    }
}
