/*
 * Lists the kinds of action, from 2D and 3D modes to tiles, cupboards, 2D lights and 2D drop
 * ceilings.
 */
namespace MinoLix.Actions
{
    public enum ActionType
    {
        AMT_2D,
        AMT_3D,
        AMT_Tiles,
        AMT_Cupboard,
        AMT_Light2D,
        AMT_DropCeiling2D
    }
}
