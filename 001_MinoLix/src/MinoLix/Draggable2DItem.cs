using MinoLix.Game.WinDoor;

namespace MinoLix
{
    /// <summary>
    /// An object placed on a wall by dragging it in the 2D plan (window, door, wall hole, rail):
    /// it keeps its placement in a Drag2DInfo and rebuilds itself from it.
    /// </summary>
    public interface Draggable2DItem
    {
        /// <summary>
        /// The placement the item was dragged to: wall segment, position, size, base height.
        /// </summary>
        Drag2DInfo GetDragInfo();

        /// <summary>
        /// Moves and rebuilds the item (and its hole in the wall) from its drag info.
        /// </summary>
        void UpdateWithDragInfo();

        T GetOwner<T>() where T : LogicObject;
    }
}
