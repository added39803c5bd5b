// Stand-in for Unity's Canvas (engine stand-in, UI half): the root of a UI; its settings are
// held, nothing is drawn.
namespace UnityEngine
{
    /// <summary>The root of a UI.</summary>
    public sealed class Canvas : Behaviour
    {
        private Camera m_WorldCamera;
        private float m_ScaleFactor = 1f;

        /// <summary>The camera of a camera-space canvas; null for an overlay one.</summary>
        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }

        /// <summary>Scale from canvas units to screen pixels; 1 by default.</summary>
        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }
    }
}
