/*
 * Callback invoked for each generated polygon of a model. Implementations may change the ref
 * values for UV mode, smoothing, material and flags, and they return a bool.
 */
namespace wgModule.wgBSP
{
    using UnityEngine;

    public abstract class PolygonFactory
    {
        public abstract bool OnPolygonCreated(
            BaseModel model,
            int siblingIndex,            
            string brushName,
            string itemName,
            Vector3 normal,
            Vector3[] points,
            Vector2[] uvs,
            ref byte uvMode,
            ref int smoothingMask,
            ref int materialId,
            ref uint polyFlags,
            ref string materialName);
    }
}
