/*
 * Furniture subclass tagged with the DropCeiling selection mask; its mesh-init override only calls
 * the base setup.
 */
namespace MinoLix.Game
{
    [Selection(SelectMask.DropCeiling)]
    public class DropCeilingFurniture : Furniture
    {
        public override void OnMeshInited(UnityEngine.GameObject obj)
        {
            base.OnMeshInited(obj);
        }
    }
}
