namespace MinoLix.SidePanel
{
    /// <summary>
    /// The side panel view of the 2D plan editor (canvas SidePanel2DCanvas); its own type so that
    /// it is bound apart from the 3D one.
    /// </summary>
    public class SidePanel2DCtrlView : SidePanelCtrlView
    {
    }
}
