namespace MinoLix
{
    /// <summary>
    /// The engine a render task asks the render service for. Default is the built-in HRAY engine,
    /// renderServer the VRAY engine of the render servers (the 3D view's V-Ray choice).
    /// </summary>
    public enum ERenderEngine
    {
        NONE,
        HRAY,
        VRAY,
        Default = HRAY,
        renderServer = VRAY,
    }
}
