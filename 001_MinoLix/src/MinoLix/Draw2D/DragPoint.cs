namespace MinoLix.Draw2D
{
    /// <summary>
    /// Stage of the inner-line drag, as Draw2DView reads InnerLineOperation.DragMode: Begin is the
    /// value of DragLineMode.None, no line being dragged yet, when a press starts the drag.
    /// </summary>
    public enum DragPoint
    {
        Begin,
    }
}
