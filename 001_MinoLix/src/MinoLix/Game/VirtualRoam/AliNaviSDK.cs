namespace MinoLix.Game.VirtualRoam
{
    /// <summary>
    /// Entry point of the navigation SDK behind the virtual roam. The house info imports its
    /// static members; none is used yet, so it holds none.
    /// </summary>
    public static class AliNaviSDK
    {
    }
}
