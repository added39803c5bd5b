namespace PritaDex.Exporter
{
    /// <summary>
    /// How a started process shows its main window; the values are the OS show-window codes.
    /// </summary>
    public enum ShowWindowFlags
    {
        Hide = 0,
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        ShowNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActive = 7,
        ShowNA = 8,
        Restore = 9,
        ShowDefault = 10
    }
}
