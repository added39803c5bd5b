/*
 * Declares a callback for state changes that takes no arguments.
 */
using Sellelia.SabreCSG;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.HUD;
using MinoLix.MessageBox;
using MinoLix.UIMgr;
using MinoLix.Game.WinDoor;
using MinoLix;
using General;

namespace MinoLix.Game.States
{
    public delegate void StateCallBackFunc();
    /// <summary>
    /// Names the kind of 3D view that is open. The choices cover light settings, goods and group
    /// context menus, and several cupboard and window-door lists. None is 0, so it is the default.
    /// </summary>
    public enum View3DFlag
    {
        None,
        SpotLightView,
        AreaLightView,
        PointLightView,
        GoodsContextMenuView,
        WindoorListView,
        CupboardTypeView,
        CupboardDetailView,
        CupboardExchangeView,
        GroupContextMenuView,
        NewCupboardView
    }
}
