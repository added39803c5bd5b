/*
 * Defines which side a panel sits on, its shrink or unwind state, and click and action callbacks.
 */
using System;

namespace MinoLix.SidePanel
{
    public enum SidePanelType
    {
        Left,
        Right
    }

    public enum SidePanelScaleState
    {
        None,
        Shrink,
        Unwind
    }


    public delegate void ScaleClickCall(SidePanelItem item,SidePanelScaleState state);
    public delegate void ScaleActionCall(SidePanelScaleState state);

    /// <summary>
    /// Pairs a panel item with the System.Type of the view it opens.
    /// </summary>
    public struct SidePanelInfo
    {
        public SidePanelItem m_SidePanelItem;
        public Type m_ViewType;
    }
}
