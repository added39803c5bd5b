using MinoLix.CameraMgr;
using MinoLix.RenderView;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 全景相机右击菜单 of the render top view: opened on a camera flag (userData is the flag's
    /// billboard) it deletes that flag; opened on the scene (no userData) it adds a flag where the
    /// click's ray hits the scene. Nothing is added when the ray hits nothing.
    /// </summary>
    class PanoramaCameraFlagRightMenu : RightMenuContent
    {
        private RightMenuItem m_AddItem;
        private RightMenuItem m_DeleteItem;

        public PanoramaCameraFlagRightMenu()
        {
            m_AddItem = AddItem(null, "添加相机", OnAdd);
            m_DeleteItem = AddItem(null, "删除相机", OnDelete);
        }

        public override void PreShow(RightMenuParamter value)
        {
            base.PreShow(value);
            bool bOnFlag = value.userData is GameObject;
            m_AddItem.SetActive(!bOnFlag);
            m_DeleteItem.SetActive(bOnFlag);
        }

        private void OnAdd(RightMenuParamter data)
        {
            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(data.mousePos2D);
            HitResult result;
            if (HitCheck.HSRaycast(ray, out result, HitCheck.DefaultCheckedLayers))
            {
                Sington<RenderCameraFlagMgr>.Instance().AddCameraFlag(result.HitInfo.point);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            GameObject billBoard = data.userData as GameObject;
            if (billBoard != null)
            {
                Sington<RenderCameraFlagMgr>.Instance().DeleteCameraFlag(billBoard);
            }
        }
    }
}
