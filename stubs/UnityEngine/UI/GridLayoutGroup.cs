// Stand-in for Unity's UnityEngine.UI layout groups (engine stand-in, UI half): the settings
// are held; children are not laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the layout groups.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    /// <summary>Lays children out in a grid of equal cells.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);

        /// <summary>Size of each cell; 100 x 100 by default.</summary>
        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }
    }
}
