/*
 * Applies a typed wall length by moving the dragged end point along the current segment, capped at
 * 50, then finishes whichever drag is active and restores 2D view capture.
 */
using PritaDex.HSP.CAD;
using System.Linq;
using UnityEngine;

namespace MinoLix.Draw2D
{
    public class WallLengthInputView : LengthInputView
    {
        protected override void PostInit()
        {
            base.PostInit();
            m_fMaxLimit = 50;

            m_delMeterToScreen = MeterToScreen;
            m_delSetLength = SetWallLength;
        }

        Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            var model = m_Model.Cast<Draw2DModel>();

            // Flipping y before scaling and adding the pixel origin maps meters to screen; (1,2)
            // at 100 px/m, origin (0,0) gives (100,-200).
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= model.GetPixelPerMeter();

            return ptInOpLayer + model.GetPixelOrigin();
        }

        void SetWallLength(float fNewLength)
        {
            // Keeps the start-to-end direction at the new distance: start (0,0), end (3,4), length
            // 10 gives (6,8).
            Vector2 newPos = (m_vEnd - m_vStart).normalized * fNewLength + m_vStart;
            //设置内直角状态下，直接通过InnerLine的方法更新布点，并切换会原始鼠标状态
            if (Sington<Game.InnerLine.InnerLineOperation>.Instance().IsOperating())
            {
                Sington<Game.InnerLine.InnerLineOperation>.Instance().Update(newPos);
                Sington<Game.InnerLine.InnerLineOperation>.Instance().FinishDragging();
                Sington<UIMgr.UIController>.Instance().GetView<Draw2DView>().EnableCapture(true);
            }
            else
            {
                // With neither operation active, the length is ignored.
                if (Sington<OM.OpVertexManager>.Instance().IsDraggingNewLine())
                {
                    if (Sington<OM.OpVertexManager>.Instance().Update(newPos, false) == false)
                    {
                        Sington<Tool.UIHelper>.Instance().LogMessage("设置点不合法，请重新选择！", HUD.MessageColor.Black);
                    }
                    // Dragging ends even when the point was rejected.
                    Sington<OM.OpVertexManager>.Instance().FinishDragging();
                    Sington<UIMgr.UIController>.Instance().GetView<Draw2DView>().EnableCapture(true);
                }
            }
        }
    }
}
