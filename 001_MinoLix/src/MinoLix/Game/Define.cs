/*
 * Drag callbacks are declared here: one passes the dragged resource, with an optional owner,
 * position, rotation and hit object. An enum names where an item is placed.
 */
using MinoLix.DatabaseTableObj;
using UnityEngine;

namespace MinoLix.Game
{
    public delegate void OnDragCall();
    public delegate void OnDragResource(Resource dragRes, bool bIsMaterial, object objOwner = null, Vector3 vPos = default(Vector3),
        Quaternion qRot = default(Quaternion), Object3D hitObj = null);

    public enum PlaceType
    {
        Floor = 0,
        Wall,
        Ceiling,
        DropCeiling,
        Unmovable,
        Diagonal,
        DoorAndWindow,
        SkirtLine,
        SkyBall,
        Pillar,
        Handrail,
        HVAC,
        WallStick,
        /// <summary>
        /// A separate block starts here: FCL_Drawer is 100, FCL_DoorFace 101 and FCL_MicroWave 104.
        /// </summary>
        FCL_Drawer = 100,
        FCL_DoorFace,
        FCL_Handle,
        FCL_Sterilizer,
        FCL_MicroWave,
        GeomCenter = 1000, //几何中心,不需烘焙的物件
        Invalid = 1024,

        // Other names callers give the floor and wall places.
        PT_Floor = Floor,
        /// <summary>
        /// These aliases share values: PT_Floor, Ground and Regular all equal Floor (0), and
        /// FCL_Wall equals Wall (1).
        /// </summary>
        Ground = Floor,
        Regular = Floor,
        FCL_Wall = Wall
    }
}
