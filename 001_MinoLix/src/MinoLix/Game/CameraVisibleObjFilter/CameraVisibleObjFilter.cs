using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Exporter;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game.CameraVisibleObjFilter
{
    /// <summary>
    /// Picks what a render camera at a position sees on the current floor: the rooms (the rooms
    /// the camera stands in when bInRoom, falling back to every room when it stands in none; every
    /// room otherwise), the visible exportable objects and the visible lights. At the lowest
    /// quality level (bMinLevel) with bInRoom, only objects of those rooms (or of no room) are
    /// kept. The work runs one frame after construction; wait for it with AsyncSceneCollector.
    /// </summary>
    public class CameraVisibleObjFilter : AsyncBase
    {
        private Vector3 m_vCameraPos;
        private bool m_bMinLevel;
        private bool m_bInRoom;
        private List<Object3D> m_lstObjs = new List<Object3D>();
        private List<Room> m_lstRooms = new List<Room>();
        private List<EmLight> m_lstLights = new List<EmLight>();

        public CameraVisibleObjFilter(Vector3 vCameraPos, bool bMinLevel, bool bInRoom)
        {
            m_vCameraPos = vCameraPos;
            m_bMinLevel = bMinLevel;
            m_bInRoom = bInRoom;
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(Filter());
        }

        private IEnumerator Filter()
        {
            yield return null;

            Floor floor = House.Instance().GetCurrentFloor();
            if (null != floor)
            {
                List<Room> lstAll = floor.GetRooms();
                if (m_bInRoom)
                {
                    Vector2 vPos = new Vector2(m_vCameraPos.x, m_vCameraPos.z);
                    m_lstRooms = lstAll.FindAll(room => room.IsPointInRoom(vPos, false));
                }
                if (m_lstRooms.Count == 0)
                {
                    m_lstRooms = new List<Room>(lstAll);
                }

                m_lstObjs = floor.GetExportableMeshes();
                if (m_bMinLevel && m_bInRoom)
                {
                    m_lstObjs = m_lstObjs.FindAll(obj =>
                    {
                        Room owner = obj.GetOwner<Room>();
                        return null == owner || m_lstRooms.Contains(owner);
                    });
                }
                m_lstLights = floor.GetAllLights();
            }
            m_isFinished = true;
        }

        public List<Object3D> GetVisibleObjs()
        {
            return m_lstObjs;
        }

        public List<Room> GetRooms()
        {
            return m_lstRooms;
        }

        public List<EmLight> GetLights()
        {
            return m_lstLights;
        }

        /// <summary>
        /// The tiled surfaces (floor tiles, wall faces) of the given rooms, for the combined tile
        /// meshes.
        /// </summary>
        public List<GameObject> GetExportableVisibelMeshesTile(List<Room> lstRooms)
        {
            List<GameObject> lstObjs = new List<GameObject>();
            for (int i = 0; i < lstRooms.Count; i++)
            {
                lstObjs.AddRange(lstRooms[i].GetExportableVisibelMeshesTile());
            }
            return lstObjs;
        }
    }
}
