namespace MinoLix.Impl
{
    /// <summary>
    /// The "force_update" flag the version check returns: NODCE_UPDATE lets the client compare
    /// versions itself; FORCE_UPDATE asks for an update whatever the versions.
    /// </summary>
    public enum NeedUpdate
    {
        NODCE_UPDATE = 0,
        FORCE_UPDATE = 1,
    }
}
