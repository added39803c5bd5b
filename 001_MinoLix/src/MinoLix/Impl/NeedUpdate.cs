namespace MinoLix.Impl
{
    /// <summary>
    /// The "force_update" flag the version check returns. CheckVersion compares the versions
    /// (and may offer the download) only for NODCE_UPDATE with the version enabled; for
    /// FORCE_UPDATE it compares nothing and passes the server's message on (the "em720" type
    /// does not read the flag).
    /// </summary>
    public enum NeedUpdate
    {
        NODCE_UPDATE = 0,
        FORCE_UPDATE = 1,
    }
}
