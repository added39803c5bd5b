/*
 * UI model holding one flag: whether the main bar draws its background.
 */
using UnityEngine;
using MinoLix.UIMgr;
namespace MinoLix.MainBar
{
    class MainBarModel : UIModel
    {
        /// <summary>
        /// 判断是否显示背景（进入沉浸式模式下不用显示背景图）
        /// </summary>
        public bool isShowBackground = true;
    }
}
