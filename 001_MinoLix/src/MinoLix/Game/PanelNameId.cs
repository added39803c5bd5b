namespace MinoLix.Game
{
    /// <summary>
    /// Ids of the editor's named panels. The 2D view names the type in a using alias only; no
    /// caller reads an id yet, so it holds none.
    /// </summary>
    public static class PanelNameId
    {
    }
}
