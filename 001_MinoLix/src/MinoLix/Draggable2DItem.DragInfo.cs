using MinoLix.Game.WinDoor;

namespace MinoLix
{
    public partial interface Draggable2DItem
    {
        /// <summary>
        /// The placement the item was dragged to: wall segment, position, size, base height.
        /// </summary>
        Drag2DInfo GetDragInfo();
    }
}
