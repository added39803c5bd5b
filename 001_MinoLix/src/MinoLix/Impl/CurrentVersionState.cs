namespace MinoLix.Impl
{
    /// <summary>
    /// The "state" the version check returns for the running version: STATE_ENABLE means it may
    /// be used; other values carry a maintenance message.
    /// </summary>
    public enum CurrentVersionState
    {
        STATE_ENABLE = 1,
    }
}
