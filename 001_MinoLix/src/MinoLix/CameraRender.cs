/*
 * Draws the per-frame GL overlay after the camera renders: the state manager draws first, then the
 * UI controller, then the optional extra callback, all wrapped by GLDraw setup and teardown.
 */
using System;
using UnityEngine;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.UIMgr;

namespace MinoLix
{
    public class CameraRender : MonoBehaviour
    {
        public static bool m_bRender3D = true;
        public static OnExtraRender m_cbExtraRender = null;

        private void OnPostRender()
        {
            GLDraw.PreGLDraw();
            try
            {
                Sington<StateMgr>.Instance().OnRender();
                Sington<UIController>.Instance().OnRender();

                if (m_cbExtraRender != null)
                {
                    m_cbExtraRender();
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                // This sits in finally so the GL teardown runs even when a render handler throws.
                GLDraw.PostGLDraw(m_bRender3D);
            }
        }
    }
}
