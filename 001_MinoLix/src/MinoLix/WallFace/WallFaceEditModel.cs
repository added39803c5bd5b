/*
 * Holds the wall-face editor's per-operation view state: the hovered drag line and point, the
 * canvas center, and zoom. Pixels per meter equal the base ratio times the current scale, which
 * SetScalePixel changes by adding a step.
 */
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.WallFace
{
    // 新墙操作数据模型；仅仅用于单次操作使用的数据；
    public class WallFaceEditModel : MinoLix.UIMgr.UIModel
    {
        public WallFaceAreaDragLine                                     HoveredDragLine { get; set; }
        public MinoLix.OM.OperationVertex                                HoveredDragPoint { get; set; }

        public Vector2                                                  CanvasCenter { get; set; } // 画布坐标变换参考中心点；
        
        private const float                                             MIN_PIXEL_SCALE = 0.1f;

        // 比例尺；默认 2m = 100 pixel；单位米， 屏幕单位 pixel 长度7*14（强制设定了墙的最小厚度）只是为了墙上的图片操作方便
        private float                                                   m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        private float                                                   m_fPixelScale = 1f; // 视窗缩放；

        public float fAreaCornerRadius = 0.035f;

        // 清除悬浮数据
        public void ClearHoverData()
        {
            HoveredDragLine = null;
            HoveredDragPoint = null;
        }

        public void SetScalePixel(float fScale)
        {
            float fTmpScale = m_fPixelScale + fScale;
            // A step that leaves the scale negative, or that IsZeroFloat treats as zero at
            // MIN_PIXEL_SCALE tolerance, is ignored and the old scale is kept.
            if (CGMath.IsZeroFloat(fTmpScale, MIN_PIXEL_SCALE) || fTmpScale < 0)
            {
                return;
            }
            m_fPixelScale = fTmpScale;            
        }

        public float GetPixelPerMeter()
        {
            // Example: a base ratio of 50 at scale 1.5 gives 75 pixels per meter.
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }
    }
}
