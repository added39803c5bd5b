/*
 * Swaps the model of a WinDoorBase instance for a new resource, and can undo and redo that swap.
 * OnInstantiate must run first. It records the instance's drag info, spawn info, material
 * overrides and a DeepCopy of its resource, and it takes the new resource from the first extra
 * argument. Execute replaces the model only when the new asset path differs from the old one. It
 * rescales the drag info so the new model keeps the old real size, then records the resulting
 * spawn info. Undo and Redo pass these saved states back to SpawnManager.ReplaceModel.
 */
using System.Collections.Generic;
using UnityEngine;


namespace MinoLix.Actions
{
    public class Obj3DWinDoorReplaceAction : ActionBase
    {
        /// <summary>
        /// Holds the material overrides from before the swap. The empty dictionary set here is
        /// replaced by the copy taken in OnInstantiate.
        /// </summary>
        protected Dictionary<int, Object3DMaterialInfo> m_OldDictChangeMaterialInfo =
            new Dictionary<int, Object3DMaterialInfo>();

        protected MinoLix.Game.WinDoor.WinDoorBase m_Instance;
        protected MinoLix.Game.WinDoor.Drag2DInfo m_OldDragInfo;
        protected MinoLix.Game.WinDoor.Drag2DInfo m_NewDragInfo;
        protected MinoLix.Game.SpawnInfo m_OldSpawnInfo;
        protected MinoLix.Game.SpawnInfo m_NewSpawnInfo;
        protected MinoLix.DatabaseTableObj.Resource m_OldResource;
        protected MinoLix.DatabaseTableObj.Resource m_NewResource;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Instance = obj as MinoLix.Game.WinDoor.WinDoorBase;

            //record drag info and spawn info
            var dragInfo = m_Instance.GetDragInfo();
            m_OldDragInfo = new MinoLix.Game.WinDoor.Drag2DInfo(dragInfo, true);
            m_OldSpawnInfo = new MinoLix.Game.SpawnInfo(m_Instance.GetSpawnInfo());
            m_OldDictChangeMaterialInfo = m_Instance.GetDictChangeMaterialInfosCopy();

            if (m_Instance.Resource != null)
            {
                m_OldResource = m_Instance.Resource.DeepCopy() as MinoLix.DatabaseTableObj.Resource;
            }

            // The replacement resource is the first extra argument. With no extra arguments, no
            // new resource is recorded.
            if (args.Length > 0)
            {
                m_NewResource = args[0] as MinoLix.DatabaseTableObj.Resource;
            }
        }

        public override bool Execute()
        {
            var assetPath = m_OldSpawnInfo.GetAssetPath();

            var newAssetPath = m_NewResource.GetAssetPathByLevel();

            // If the new resource resolves to the same asset path, nothing changes and false is
            // returned, so the caller can tell that no swap happened.
            if (assetPath != newAssetPath)
            {
                var size = m_NewResource.GetSize();
                var oldSize = m_OldSpawnInfo.GetRealSize();
                // Each axis scales by the old real size over the new model size, so the new model
                // fills the old footprint. For example, an old real width of 0.9 and a new model
                // width of 1.8 give an x scale of 0.5.
                var scale = new Vector3(oldSize.x / size.x, oldSize.y / size.y, oldSize.z / size.z);
                m_NewDragInfo = new MinoLix.Game.WinDoor.Drag2DInfo(m_Instance.GetDragInfo(), true);
                m_NewDragInfo.SetScale(scale);
                m_NewDragInfo.SetSize(size);

                // Material overrides belong to the outgoing model and are cleared before loading.
                // Undo restores them from m_OldDictChangeMaterialInfo.
                m_Instance.ClearDictChangeMaterialInfos();

                if (Sington<MinoLix.Game.SpawnManager>.Instance().ReplaceModel(m_Instance, newAssetPath, size, m_NewDragInfo))
                {
                    Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("模型已替换！",MinoLix.HUD.MessageColor.Black);
                    m_NewDragInfo.m_strResPath = newAssetPath;
                    // Spawn info is captured only after a successful swap, so Redo can reload the
                    // same asset path and size.
                    m_NewSpawnInfo = new MinoLix.Game.SpawnInfo(m_Instance.GetSpawnInfo());
                    // The instance gets a DeepCopy of the new resource, not m_NewResource itself.
                    m_Instance.Resource = m_NewResource.DeepCopy() as MinoLix.DatabaseTableObj.Resource;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public override void Undo()
        {
            if (m_OldDragInfo != null)
            {
                //restore assets 3d
                var assetPath = m_OldSpawnInfo.GetAssetPath();
                var size = m_OldSpawnInfo.GetSize();
                // A new Drag2DInfo is built from the saved state on each Undo and passed to
                // ReplaceModel, instead of the saved object itself.
                var oldDragInfo = new MinoLix.Game.WinDoor.Drag2DInfo(m_OldDragInfo, true);

                // Dictionary's copy constructor gives the instance its own dictionary, so later
                // edits do not change the saved overrides.
                m_Instance.SetDictChangeMaterialInfos(
                    new Dictionary<int, Object3DMaterialInfo>(m_OldDictChangeMaterialInfo));

                if (Sington<MinoLix.Game.SpawnManager>.Instance().ReplaceModel(m_Instance, assetPath, size, oldDragInfo))
                {
                    oldDragInfo.m_strResPath = assetPath;
                    // The resource is restored only if the instance had one before the swap.
                    if (m_OldResource != null)
                    {
                        m_Instance.Resource = m_OldResource.DeepCopy() as MinoLix.DatabaseTableObj.Resource;
                    }
                    Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("模型已替换！",MinoLix.HUD.MessageColor.Black);
                }
            }
        }

        public override void Redo()
        {
            if (m_NewDragInfo != null)
            {
                //restore assets 3d
                var assetPath = m_NewSpawnInfo.GetAssetPath();
                var size = m_NewSpawnInfo.GetSize();
                var newDragInfo = new MinoLix.Game.WinDoor.Drag2DInfo(m_NewDragInfo, true);

                // Redo repeats Execute's steps: it clears the overrides, then reloads the new
                // asset with the size recorded after the first swap.
                m_Instance.ClearDictChangeMaterialInfos();

                if (Sington<MinoLix.Game.SpawnManager>.Instance().ReplaceModel(m_Instance, assetPath, size, newDragInfo))
                {
                    newDragInfo.m_strResPath = assetPath;
                    m_Instance.Resource = m_NewResource.DeepCopy() as MinoLix.DatabaseTableObj.Resource;
                    Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("模型已替换！",MinoLix.HUD.MessageColor.Black);
                }
            }
        }
    }
}
