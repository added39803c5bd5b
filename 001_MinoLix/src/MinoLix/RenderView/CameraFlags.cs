/*
 * Represents a numbered camera marker placed in the scene. It is a billboard quad with a child 3D
 * text label that shows the marker's one-based index, plus a small model that holds a camera
 * height and a render grade string. The marker's ground position and the stored height together
 * give the camera position. The marker can also find which room of the current floor it stands in.
 */
using Microsoft.Win32;
using UnityEngine;
/// <summary>
/// 镜头飞标
/// </summary>
namespace MinoLix.RenderView
{
    /// <summary>
    /// 相机飞标Model
    /// </summary>
    internal class CameraFlagModel
    {
        private string m_renderGrade = "LD";
        /// <summary>
        /// Height starts at 5 until SetCameraHeight changes it, and GetCameraPos uses it as the y
        /// coordinate.
        /// </summary>
        private float m_carmHeight = 5;
        public string RenderGrade
        {
            get
            {
                return m_renderGrade;
            }

            set
            {
                m_renderGrade = value;
            }
        }

        public float CarmHeight
        {
            get
            {
                return m_carmHeight;
            }

            set
            {
                m_carmHeight = value;
            }
        }

        public CameraFlagModel() { }
    }

    /// <summary>
    /// 相机飞标
    /// 
    /// </summary>
    public class CameraFlag : BillBoard
    {
        TextMesh m_3DText;
        private int m_index;
        CameraFlagModel m_model;
        private bool m_bCanMove;
        private bool m_bShow;

        public bool CanMove
        {
            get
            {
                return m_bCanMove;
            }

            set
            {
                m_bCanMove = value;
            }
        }

        public bool IsShow
        {
            get
            {
                return m_bShow;
            }

            set
            {
                m_bShow = value;
            }
        }

        public CameraFlag(Vector3 pos) : base("CameraFlag", pos)
        {
            var text=    GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/Models/CameraFlag3DText"));
            text.transform.parent = m_Quad.transform;
            var pos1 = m_Quad.transform.position;
            // The label is raised 0.001 above the quad so it sits just over the quad's surface
            // instead of in the same plane.
            text.transform.position = new Vector3(pos1.x, pos1.y+0.001f, pos1.z);
            m_3DText = text.GetComponent<TextMesh>();
            m_model = new CameraFlagModel();
        }

        public void SetIndex(int index)
        {
            // The index is stored only when the label exists, so otherwise GetIndex keeps its old
            // value; the label shows it one-based, e.g. index 0 displays "1".
            if(m_3DText!=null)
            {
                m_index = index;
                m_3DText.text = (index+1).ToString();
            }
        }

        public int GetIndex()
        {
            return m_index;
        }

        public Vector3 GetCameraPos()
        {
            // Keeps the marker's x and z but takes y from the stored height, e.g. a marker at (3,
            // 0, 4) with the default height gives (3, 5, 4).
            return new Vector3(Position.x, m_model.CarmHeight, Position.z);
        }

        public void SetCameraHeight(float fHeight)
        {
            this.m_model.CarmHeight = fHeight;
        }

        public float GetCameraHeight()
        {
            return m_model.CarmHeight;
        }

        public void SetToRenderTask(Color col)
        {
            SetColor(col);
        }

        public MinoLix.Game.HouseManager.Room  GetCameraFlagOwner()
        {
            var floor = MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor();
            var pos = CGMath.Vector3ToVector2(Position);
            var rooms = floor.GetRooms();
            // Rooms are checked in list order, and the first one that contains the point or has it
            // within 0.0001 of an edge is returned; null means no room of the current floor holds
            // it.
            for (int i = 0; i< rooms.Count;i++)
            {
                if(rooms[i].IsPointInRoomByScanLine(pos, false)||rooms[i].IsPointOnLine(pos, 0.0001f))
                {
                    return rooms[i];
                }
            }
            return null;
        }


    }
}
