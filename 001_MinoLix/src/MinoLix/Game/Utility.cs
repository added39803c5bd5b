/*
 * Resolves physics raycasts to the editor's hit objects and builds layer masks from named layers
 * for different picking cases; two of the masks are also limited to the camera's culling mask.
 * HSRaycast tries, in order, an Object3D on a MonoActor, a CSG polygon on a BrushModel, then a
 * CustomMesh. Two small quotation records hold tile and furniture sizes and amounts.
 */
using System;
using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.Config;
using MinoLix.Edit2D;
using MinoLix.Edit3D;
using MinoLix.Manager;

using MinoLix.Tool;

#region Class Definition
namespace MinoLix.Game
{
    internal static class HitCheck
    {
        /// <summary>
        /// Check if hit some object.
        /// </summary>
        public static bool HSRaycast(Ray ray, out HitResult hitResult, int maskLayer = -1)
        {
            // hitResult is always assigned. HitInfo is filled for any physics hit, even when the
            // method then returns false.
            hitResult = new HitResult();
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 10000, maskLayer))
            {
                hitResult.HitInfo = hitInfo;

                // Assist helper objects, recognised by name, never count as a hit.
                if (hitInfo.transform.name.Equals("AssistCircle") || hitInfo.transform.name.Equals("AssistArrow"))
                    return false;

                MonoActor act = hitInfo.collider.gameObject.GetComponentInParent<MonoActor>();

                if (null != act)
                {
                    Object3D obj = act.GetObject3D();
                    if (null != obj)
                    {
                        hitResult.HitObject3D = obj;
                        hitResult.MaterialIndex = obj.GetHitMaterialIndex(hitInfo);
                        return true;
                    }
                }

                if (null != hitInfo.transform)
                {
                    BrushModel brush = hitInfo.transform.gameObject.GetComponentInParent<BrushModel>();
                    if (null != brush)
                    {
                        // A brush hit is re-tested against the CSG model's polygons with the same
                        // ray. A null polygon falls through to the CustomMesh check.
                        BrushManager csgModel = CsgModelFactory.Get(brush.gameObject.name);
                        var polygon = csgModel.Raycast(ray);
                        if (null != polygon)
                        {
                            hitResult.HitPolyon = polygon;
                            return true;
                        }
                    }
                }              

                CustomMesh customMesh = hitInfo.collider.gameObject.GetComponentInParent<CustomMesh>();
                if (null != customMesh)
                {
                    hitResult.HitCustomMesh = customMesh;
                    return true;
                }
            }
            return false;
        }

        public static int DefaultCheckedLayers
        {
            get
            {
                Camera camera = Sington<CameraManager>.Instance().GetCamera();
                int layerMask = ~((1 << LayerMask.NameToLayer("Obstacle")) | (1 << LayerMask.NameToLayer("Ignore Raycast")) 
                                    | (1 << LayerMask.NameToLayer("Boundary")) | (1 << LayerMask.NameToLayer("FurnitureBlueBox")));
                return layerMask & camera.cullingMask;
            }
        }

        public static int DragCheckLayers
        {
            get
            {
                Camera camera = Sington<CameraManager>.Instance().GetCamera();
                // WinDoor sits outside the negation, so it stays in the mask when the camera
                // renders it, while the other five named layers are removed.
                int layerMask = ~((1 << LayerMask.NameToLayer("Obstacle")) | (1 << LayerMask.NameToLayer("Ignore Raycast"))
                                    | (1 << LayerMask.NameToLayer("Boundary")) | (1 << LayerMask.NameToLayer("SkirtingLine")) | (1 << LayerMask.NameToLayer("BillBoard")))
                                    | (1 << LayerMask.NameToLayer("WinDoor"));
                return layerMask & camera.cullingMask;
            }
        }

        public static int LightCheckedLayers
        {
            get
            {
                int lightLayer = 1 << LayerMask.NameToLayer("WinDoor") | 1 << LayerMask.NameToLayer("BSP");
                return lightLayer;
            }
        }

        public static int BSPCheckedLayers
        {
            get
            {
                int layer = 1 << LayerMask.NameToLayer("BSP");
                return layer;
            }
        }

        public static int OuterWinDoorCheckedLayers
        {
            get
            {
                int layer = (1 << LayerMask.NameToLayer("BSP")) | (1 << LayerMask.NameToLayer("Boundary"));
                return layer;
            }
        }

        public static int BuleBoxCheckLayers
        {
            get
            {
                int layerMask = 1 << LayerMask.NameToLayer("FurnitureBlueBox");
                return layerMask;
            }
        }
    }

    public class TileQuotation
    {
        public string guid = "";
        public Vector2 vSize = new Vector2(1.0f, 1.0f);
        public float fTileAcreage = 0.0f; 

        public int GetTileCnt() 
        {
            // Rounds up so that a partial tile counts as a whole one. For example, an area of 2.5
            // with a 1x1 size gives 3 tiles.
            return Mathf.CeilToInt(fTileAcreage / (vSize.x * vSize.y)); 
        }
    }

    public class FurnitureQuotation
    {
        public string guid = "";
        public Vector3 vSize = Vector3.one;
        public int count = 0;
    }
};
#endregion
