/*
 * Returns the transform's normalized up vector as the normal when the owner is a HouseManager.Area
 * or WallFaceArea; any other owner, including null, gives Vector3.zero.
 */
using UnityEngine;
using MinoLix.Game;
using MinoLix.WallFace;

public class CustomMesh : MonoBehaviour
{
    public MinoLix.LogicObject Owner { get; set; }
    //--------------------------------------------------
    public Vector3 GetNormal()
    {
        if (this.Owner is MinoLix.Game.HouseManager.Area ||
            this.Owner is WallFaceArea)
        {
            return this.transform.up.normalized;
        }
        else {
            return Vector3.zero;
        }
    }
}
