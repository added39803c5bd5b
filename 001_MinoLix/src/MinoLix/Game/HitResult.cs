/*
 * Holds a Unity raycast hit together with the object, polygon, custom mesh and material index that
 * were hit.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public struct HitResult
    {
        public RaycastHit HitInfo;
        public Object3D HitObject3D;
        public FlagPolygon HitPolyon;
        public CustomMesh HitCustomMesh;
        public int MaterialIndex;
    }
}
