namespace MinoLix
{
    /// <summary>
    /// 额外渲染事件
    /// </summary>
    public delegate void OnExtraRender();
}
