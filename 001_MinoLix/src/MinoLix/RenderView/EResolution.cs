namespace MinoLix.RenderView
{
    /// <summary>
    /// Render quality levels: the number after the '_' of a resolution toggle's tag, and the last
    /// part of the DefaultProperty RenderInfo keys ("Vray_N_2"). V_CUSTOM takes its picture size
    /// from VrayRenderSetting instead of the config row.
    /// </summary>
    public enum EResolution
    {
        STANDARD = 1,
        HIGH = 2,
        ULTRA = 3,
        V_CUSTOM = 4,
    }
}
