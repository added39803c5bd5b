namespace MinoLix.SidePanel
{
    /// <summary>
    /// The side panel view of the 3D editor (canvas SidePanel3DCanvas); its own type so that it is
    /// bound apart from the 2D one.
    /// </summary>
    public class SidePanel3DCtrlView : SidePanelCtrlView
    {
    }
}
