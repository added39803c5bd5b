/*
 * Right-click menu for a FlagPolygon surface with two actions. Reload builds a new EmMaterial from
 * the polygon's current AssetID and reapplies it. Restore default assigns the wall or floor
 * default material according to the polygon's flag.
 */
using MinoLix.Edit3D;
using UnityEngine;
using MinoLix.Shell.Log;
namespace MinoLix.Game.RightMenu
{
    public class FloorBlueBox3DRightMenu : RightMenuContent
    {
        public FloorBlueBox3DRightMenu()
        {
            this.AddItem(null, "重新加载", this.OnRestLoad, null);
            this.AddItem(null, "恢复默认材质", this.OnRestoreDefault, null);
        }

        private void OnRestLoad (RightMenuParamter data)
        {
            var obj = data.userData as FlagPolygon;
            if (obj != null)
            {
                var mat = new EmMaterial(obj.Material.AssetID);
                obj.ChangeMaterial(mat);
            }
        }

        private void OnRestoreDefault(RightMenuParamter data)
        {
            var obj = data.userData as FlagPolygon;
            if (obj != null)
            {
                // Wall, WallHole and WallHoleBottom get the wall default, and Area and Floor get
                // the floor default. Any other flag leaves the material unchanged.
                if (obj.PolyFlag == PolygonFlag.Wall || obj.PolyFlag == PolygonFlag.WallHole || obj.PolyFlag == PolygonFlag.WallHoleBottom)
                {
                    obj.ChangeMaterial(DefaultProperty.WALL_MATERIAL);
                }

                if (obj.PolyFlag == PolygonFlag.Area || obj.PolyFlag == PolygonFlag.Floor)
                {
                    obj.ChangeMaterial(DefaultProperty.FLOOR_MATERIAL);
                }
            }
        }
    }
}
