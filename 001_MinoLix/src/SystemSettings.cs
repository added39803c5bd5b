/*
 * Turns physics collision between the character layer and the three furniture layers on or off
 * together. The passed flag is recorded in DefaultProperty.IGNORELAYERCOLLISION.
 */
using UnityEngine;
using MinoLix.Game;

public static class SystemSettings
{   
    public enum CollisionLayer
    {
        Character = 12,
        CeilingFurniture = 27,
        FloorFurniture = 28,
        WallFurniture = 29,
    }


    public  static void OpenFurCollision(bool bOnpen)
    {

        // IgnoreLayerCollision ignores collisions when given true, so the flag is inverted here:
        // passing true enables collision.
        Physics.IgnoreLayerCollision((int)CollisionLayer.CeilingFurniture, (int)CollisionLayer.Character, !bOnpen);
        Physics.IgnoreLayerCollision((int)CollisionLayer.FloorFurniture, (int)CollisionLayer.Character, !bOnpen);
        Physics.IgnoreLayerCollision((int)CollisionLayer.WallFurniture, (int)CollisionLayer.Character, !bOnpen);
        // The value stored is the passed flag as given, not its inverse.
        DefaultProperty.IGNORELAYERCOLLISION = bOnpen;

    }
}
