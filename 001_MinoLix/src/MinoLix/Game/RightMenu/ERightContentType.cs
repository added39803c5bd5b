/*
 * Tells which kind of content the right-hand menu is showing, from furniture and lights to 2D and
 * 3D items.
 */
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// No member has an explicit value, so adding one in the middle shifts the numbers of every
    /// member after it.
    /// </summary>
    public enum ERightContentType
    {
        Common,
        Furniture,
        Cupboard,
        Light,
        CameraFlag,
        WinDoor2D,
        Room2D,
        Area2D,
        WallHole2D,
        Pillar2D,
        Point2D,
        Wall2D,
        Object3D,
        FileTile,

        WinDoor3D,
        UploadCup,
        Light2D,
        OpenClose,
        MultiMenu,
        WallFaceArea,
        WallFace,

        ObjectGroup,
        DropCeiling,
        Ceiling,

        DropCeilingPreview3D,

        FurnitureBlueBox3D,
        FloorBlueBox3D,
    }
}
