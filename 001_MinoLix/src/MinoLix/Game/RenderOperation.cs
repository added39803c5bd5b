/*
 * Holds the current render type in a lazily created singleton, starting at RenderType.Hray.
 */
namespace MinoLix.Game
{
    class RenderOperation : Sington<RenderOperation>
    {
        private RenderType m_CurrentRenderType = RenderType.Hray;

        public RenderType CurrentRenderType
        {
            get { return m_CurrentRenderType; }
            set { m_CurrentRenderType = value; }
        }
    }
}
