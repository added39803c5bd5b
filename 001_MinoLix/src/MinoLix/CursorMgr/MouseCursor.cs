/*
 * Two enums name the cursor kinds and which point of a cursor texture is placed at the pointer,
 * with Normal and Center as the zero defaults.
 */
namespace MinoLix.CursorMgr
{
    /// <summary>
    /// 光标类型.
    /// </summary>
    public enum CursorType
    {
        Normal,
        Crosshair,
        Click,
        Measure,
        CrosshairError,
        Drag,
        Move
    }

    /// <summary>
    /// 光标的纹理居中位置.
    /// </summary>
    public enum CursorTexturePos
    {
        Center,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}
