/*
 * Holds the render model's lighting target, shown as a single V-Ray flag.
 */
using MinoLix.Game.HouseManager;
namespace MinoLix.RenderView
{
    public class RenderIn3DModel : UIMgr.UIModel
    {
        private LightAppliedType m_LightAppliedType;


        public bool IsVrayRender {
            get 
            {
                return m_LightAppliedType == LightAppliedType.Applied3dMaxVary;    
            }
            set
            {
                // False maps to the render-server value, so only two of the light types can be
                // stored.
                if (value==true)
                    m_LightAppliedType =LightAppliedType.Applied3dMaxVary;
                else
                    m_LightAppliedType = LightAppliedType.AppliedRenderServer;
            }
        }
    }
}
