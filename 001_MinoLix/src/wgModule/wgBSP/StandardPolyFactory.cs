/*
 * Routes each generated polygon to the Brush that is the model's child at the given sibling index,
 * provided that its GameObject name matches brushName. It then records the polygon on that brush.
 */
namespace wgModule.wgBSP
{
    using UnityEngine;

    public class StandardPolyFactory : PolygonFactory
    {
        public override bool OnPolygonCreated(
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
            ref string materialName)
        {
            var child = model.transform.GetChild(siblingIndex);
            if (child == null)
            {
                return false;
            }
            var brush = child.GetComponent<Brush>();
            if (brush == null || brush.gameObject.name!=brushName)
            {
                return false;
            }
   
            // The brush sees the ref values first, so AddPolygon gets the UV mode after any change
            // the brush makes.
            brush.OnPolygonCreated(
                itemName,
                normal,
                points,
                uvs, 
                ref uvMode,
                ref smoothingMask,
                ref materialId,
                ref polyFlags,
                ref materialName);

            brush.AddPolygon(points, normal, uvs, (TexcoordMeatureType)uvMode);

            // The result is false whether or not a brush took the polygon.
            return false;
        }
    }
}
