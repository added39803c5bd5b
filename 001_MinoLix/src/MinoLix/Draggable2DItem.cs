namespace MinoLix
{
    /// <summary>
    /// An object placed on a wall by dragging it in the 2D plan (window, door, wall hole, rail):
    /// it keeps its placement in a Drag2DInfo (Draggable2DItem.DragInfo.cs) and rebuilds itself
    /// from it.
    /// </summary>
    public partial interface Draggable2DItem
    {
        /// <summary>
        /// Moves and rebuilds the item (and its hole in the wall) from its drag info.
        /// </summary>
        void UpdateWithDragInfo();

        T GetOwner<T>() where T : LogicObject;
    }
}
