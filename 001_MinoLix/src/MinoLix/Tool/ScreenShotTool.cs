using UnityEngine;

namespace MinoLix.Tool
{
    /// <summary>
    /// Draws given render calls into an off-screen texture: Init makes the texture (and forgets
    /// earlier calls), AddRenderCall queues a drawing call, StartRender runs the calls with the
    /// texture as the render target, GetRenderTexture gives the texture.
    /// </summary>
    public class ScreenShotTool : Sington<ScreenShotTool>
    {
        private RenderTexture m_Texture = null;
        private OnExtraRender m_cbRender = null;

        public void Init(int nWidth, int nHeight)
        {
            if (null == m_Texture || m_Texture.width != nWidth || m_Texture.height != nHeight)
            {
                m_Texture = RenderTexture.GetTemporary(nWidth, nHeight, 24);
            }
            m_cbRender = null;
        }

        public void AddRenderCall(OnExtraRender cb)
        {
            m_cbRender += cb;
        }

        /// <summary>
        /// Runs the queued calls into the texture; the previous render target is put back
        /// afterwards.
        /// </summary>
        public void StartRender()
        {
            RenderTexture old = RenderTexture.active;
            RenderTexture.active = m_Texture;
            try
            {
                if (null != m_cbRender)
                {
                    m_cbRender();
                }
            }
            finally
            {
                RenderTexture.active = old;
            }
        }

        public Texture GetRenderTexture()
        {
            return m_Texture;
        }
    }
}
