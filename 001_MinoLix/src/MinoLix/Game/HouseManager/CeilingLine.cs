using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// The ceiling line of a room: the moulding asset laid along each run of the room's
    /// CeilingLineData, just under the ceiling. It is one object owned by the room; each run is a
    /// copy of the loaded moulding, stretched to the run's length.
    /// </summary>
    public class CeilingLine : Object3D
    {
        public CeilingLine() : base() {}

        /// <summary>
        /// Lays a copy of the moulding along every run of the owning room's line.
        /// </summary>
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
            Room room = GetOwner<Room>();
            GameObject meshObject = GetMeshObject();
            if (room == null || meshObject == null)
            {
                return;
            }
            Floor floor = room.GetOwner<Floor>();
            float fHeight = floor.GetStartHeight() + floor.GetHeight();
            List<CeilingLineData> datas = room.GetCeilingLineDatas();
            for (int i = 0; i < datas.Count; i++)
            {
                GameObject run = i == 0 ? meshObject : GameObject.Instantiate(meshObject, meshObject.transform.parent);
                Vector2 vDir = datas[i].m_vEnd - datas[i].m_vStart;
                run.transform.position = CGMath.Vector2ToVector3((datas[i].m_vStart + datas[i].m_vEnd) * 0.5f, fHeight);
                run.transform.right = CGMath.Vector2ToVector3(vDir.normalized, 0f);
                Vector3 vScale = run.transform.localScale;
                vScale.x = datas[i].GetLength();
                run.transform.localScale = vScale;
            }
        }

        /// <summary>
        /// Spawns the line of room from its CeilingLineData; null when no moulding asset is
        /// configured.
        /// </summary>
        public static CeilingLine SpawnCeilingLine(Room room)
        {
            if (string.IsNullOrEmpty(DefaultProperty.CEILINGLINE_PATH))
            {
                return null;
            }
            string strAssetPath = MinoLix.FilePathMgr.FilePathManager.GetStreamingAssetPath(DefaultProperty.CEILINGLINE_PATH);
            Floor floor = room.GetOwner<Floor>();
            Vector3 vPosition = CGMath.Vector2ToVector3(room.GetInnerBox().center, floor.GetStartHeight() + floor.GetHeight());
            return Spawn<CeilingLine>(room, strAssetPath, Vector3.one, vPosition, Quaternion.identity, Vector3.one, null, PlaceType.Unmovable);
        }
    }
}
