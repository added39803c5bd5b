/*
 * Right-click menu for a floor-tile Area. While the menu is shown, the area is stored as
 * RightSelectedArea on the FloorTileEditView model, and Hide clears it to null. The single delete
 * item removes the area through AreaOperation.
 */
using MinoLix.Game.HouseManager;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
namespace MinoLix.Game.RightMenu
{
    class FloorTileRightMenu : RightMenuContent
    {
        public FloorTileRightMenu()
        {
            AddItem(null, "删除", OnDelete);
        }

        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            // Only Area userData is recorded; any other data leaves RightSelectedArea as it was.
            if (value.userData is Area)
            {
                (Sington<UIMgr.UIController>.Instance().GetView<FloorTileEditView>().GetModel() as FloorTileEditModel).RightSelectedArea = value.userData as Area;
            }

        }

        private void OnDelete(RightMenuParamter data)
        {
            if (data.userData is Area)
            {
                Area area = data.userData as Area;
                Sington<AreaOperation>.Instance().DeleteArea(area);
            }
        }

        public override void Hide()
        {
            // Clearing the field here pairs with the assignment in Show, so the model holds the
            // area only while the menu is open.
            base.Hide();
            (Sington<UIMgr.UIController>.Instance().GetView<FloorTileEditView>().GetModel() as FloorTileEditModel).RightSelectedArea = null;
        }

    }

}
