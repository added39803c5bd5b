/*
 * Defines the kinds of window, door and hole, and the roles a door can take.
 */
using MinoLix.Game.WinDoor;
using UnityEngine;

namespace MinoLix.Game.WinDoor
{
    /// <summary>
    /// The first six members match WinDoorType by name and value (0 to 5). Then come WallHole and
    /// Rail, so Max here is 8, while in WinDoorType it is 6.
    /// </summary>
    public enum DragType
    {
        SingleDoor,
        DoubleDoor,
        MoveableDoor,
        NormalWindow,
        BayWindow,
        FrenchWindow,
        WallHole,
        Rail,
        Max
    }

    public enum WinDoorType
    {
        SingleDoor,
        DoubleDoor,
        MoveableDoor,
        NormalWindow,
        BayWindow,
        FrenchWindow,
        Max
    }

    public enum DoorType
    {
        None,
        EntryDoor,
        InteriorDoor,
        KitchenAndBathroomDoor
    }
}
