/*
 * Manages a fixed set of three camera flags for the 3D render view and tracks which one is
 * selected. InitCameraFlag runs once per session: on first use it creates the flags from the
 * centre of the current floor's biggest bound, then leaves only the first one active and tells the
 * view the others are removed. Placing, deleting and selecting flags update each flag's IsShow and
 * IsAvtive states, recolour the selected flag, and notify RenderIn3DView and
 * RenderCameraSettingView. Exit hides the flags, resets their camera heights and clears the init
 * flag, so the next InitCameraFlag runs in full.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.RenderView
{
    class RenderCameraFlagMgr : Sington<RenderCameraFlagMgr>
    {
        private List<CameraFlag> m_cameraFlags = new List<CameraFlag>();
        private CameraFlag m_SelectedFlag;
        /// <summary>
        /// Colour of the selected flag; a flag turns white when it loses the selection.
        /// </summary>
        public Color m_SelectedColor = new Color(80f / 255f, 190f / 255f, 1f, 1f);
        public Color m_AddRenderColor = new Color32(94, 255, 73, 255);
        private float m_flagInitHeight = 5f;
        private const float m_camrInitHeight = 1.4f;

        private RenderIn3DView m_view;
        /// <summary>
        /// Fetched from the UI controller on first use and cached.
        /// </summary>
        private RenderIn3DView View
        {
            get
            {
                if (m_view == null)
                {
                    m_view = Sington<UIMgr.UIController>.Instance().GetView<RenderIn3DView>();
                }
                return m_view;
            }
        }

        public List<CameraFlag> GetCameraFlags()
        {
            // Returns a copy, so callers cannot change the internal list.
            List<CameraFlag> lst = new List<CameraFlag>();
            lst.AddRange(m_cameraFlags);
            return lst;
        }

        public CameraFlag GetSelectedFlag()
        {
            return m_SelectedFlag;
        }

        public CameraFlag GetCanMoveFlag()
        {
            // Returns the first flag whose CanMove is set, or null if there is none.
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (m_cameraFlags[i].CanMove)
                {
                    return m_cameraFlags[i];
                }
            }
            return null;
        }

        public void SelectdFlagObj(GameObject obj)
        {
            // The clicked object is a child of a flag's billboard, so matching uses its parent.
            GameObject objFather = obj.transform.parent.gameObject;
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (m_cameraFlags[i].GetBillBoard().Equals(objFather))
                {
                    SelectFlag(m_cameraFlags[i]);
                    break;
                }
            }
        }

        public void SelectFlag(int index)
        {
            SelectFlag(m_cameraFlags[index]);
        }

        private void SelectFlag(CameraFlag flag)
        {
            if (m_SelectedFlag != null)
            {
                // Choosing the flag that is already selected does nothing and sends no
                // notification.
                if (flag.Equals(m_SelectedFlag))
                {
                    return;
                }
                m_SelectedFlag.SetColor(Color.white);
            }
            m_SelectedFlag = flag;
            m_SelectedFlag.SetColor(m_SelectedColor);
            Sington<UIMgr.UIController>.Instance().GetView<RenderCameraSettingView>().OnSelectCameraFlag(m_SelectedFlag);
        }

        public void ResetSelected()
        {
            // After clearing the selection, selects the first active flag, if any.
            if (m_SelectedFlag != null)
            {
                m_SelectedFlag.SetColor(Color.white);
                m_SelectedFlag = null;
            }
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (m_cameraFlags[i].IsAvtive)
                {
                    SelectFlag(m_cameraFlags[i]);
                    break;
                }
            }
        }

        public void AddCameraFlag(Vector3 vPos)
        {
            // Requires InitCameraFlag to have run, because the new flag takes its height from flag
            // 0.
            if (GetActiveCount() > 3)
            {
                return;
            }
            vPos = new Vector3(vPos.x, m_cameraFlags[0].Position.y, vPos.z);
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                //add flag
                if (!m_cameraFlags[i].IsAvtive)
                {
                    m_cameraFlags[i].IsAvtive = true;
                    m_cameraFlags[i].IsShow = true;
                    m_cameraFlags[i].Position = vPos;
                    View.OnAddCameraFlag(i);
                    SelectFlag(i);
                    break;
                }
            }
        }

        public void Exit()
        {
            HideAllCameraFlag();
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                m_cameraFlags[i].SetCameraHeight(m_camrInitHeight);
                m_cameraFlags[i].CanMove = false;
            }
            // Cleared so the next InitCameraFlag rebuilds the layout.
            m_bHasInit = false;
        }

        public void HideAllCameraFlag()
        {
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                m_cameraFlags[i].IsAvtive = false;
            }
        }

        public void ShowAllCameraFlag()
        {
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                // Brings back only the flags the user placed (IsShow), reversing
                // HideAllCameraFlag.
                if (m_cameraFlags[i].IsShow&&!m_cameraFlags[i].IsAvtive)
                {
                    m_cameraFlags[i].IsAvtive = true;
                }
            }
        }

        public void DeleteCameraFlag(GameObject obj)
        {
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                // Matches the billboard object itself, not its parent as SelectdFlagObj does.
                if (m_cameraFlags[i].GetBillBoard().Equals(obj))
                {
                    m_cameraFlags[i].IsAvtive = false;
                    m_cameraFlags[i].IsShow = false;
                    m_cameraFlags[i].SetCameraHeight(m_camrInitHeight);
                    View.OnDeleteCameraFlag(i);
                    break;
                }
            }
            // Selection moves to the first active flag that remains.
            ResetSelected();
        }

        public int GetActiveCount()
        {
            int _activeCounts = 0;
            for (int i = 0; i < m_cameraFlags.Count; i++)
            {
                if (m_cameraFlags[i].IsAvtive)
                {
                    _activeCounts++;
                }
            }
            return _activeCounts;
        }

        private bool m_bHasInit = false;
        public void InitCameraFlag()
        {
            if (m_bHasInit)
            {
                return;
            }
            m_bHasInit = true;
            Rect Floorbounds = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor().GetBiggestBound();
            Vector3 vInitCameraPos = CGMath.Vector2ToVector3(Floorbounds.center, m_flagInitHeight);

            // Flags are created only once; later sessions move flag 0 back to the floor centre.
            if (m_cameraFlags.Count <= 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    CameraFlag flag = new CameraFlag(vInitCameraPos);
                    flag.SetIndex(i);
                    flag.SetCameraHeight(m_camrInitHeight);
                    m_cameraFlags.Add(flag);
                }
            }
            else
            {
                m_cameraFlags[0].Position = vInitCameraPos;
            }
            // Flag 0 is always active after init; the others are cleared and removed from the
            // view.
            m_cameraFlags[0].IsShow = true;
            m_cameraFlags[0].IsAvtive = true;
            for (int i = 1; i < m_cameraFlags.Count; i++)
            {
                m_cameraFlags[i].IsShow = false;
                m_cameraFlags[i].IsAvtive = false;
                View.OnDeleteCameraFlag(i);
            }
            ResetSelected();
        }
    }
}
