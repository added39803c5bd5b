using MinoLix.Game.HouseManager;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 菜单点击函数
    /// </summary>
    public delegate void OnClickMenuItem(RightMenuParamter data);

    /// <summary>
    /// 菜单选项，所有选项的参数 结构体
    /// </summary>
    public struct RightMenuParamter
    {
        public UnityEngine.Vector2 mousePos2D;// 2d 模式才有意义，屏幕坐标
        public FlagPolygon flagPoly;
        /// <summary>
        /// Because userData is object, value types passed here are boxed and must be cast back.
        /// </summary>
        public object userData;

        private int[] masks;
    }
}
