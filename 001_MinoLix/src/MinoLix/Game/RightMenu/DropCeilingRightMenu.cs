using MinoLix.DropCeilings;
using MinoLix.Tool;
using MinoLix.UIMgr;

namespace MinoLix.Game.RightMenu
{
    /// <summary>
    /// 装饰吊顶右击菜单: deletes the drop ceiling the menu was opened on, as the Delete key of the
    /// drop ceiling editor does, and opens the lamp-strip size dialog of a ceiling with a lamp
    /// strip. userData that is not a DropCeiling does nothing.
    /// </summary>
    class DropCeilingRightMenu : RightMenuContent
    {
        private RightMenuItem m_LampSettingItem;

        public DropCeilingRightMenu()
        {
            m_LampSettingItem = AddItem(null, "灯带设置", OnLampSetting);
            AddItem(null, "删除", OnDelete);
        }

        /// <summary>
        /// The lamp-strip item shows only for a ceiling that has a lamp strip: the dialog's Init
        /// would give any other ceiling an empty strip.
        /// </summary>
        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            DropCeiling dropCeiling = value.userData as DropCeiling;
            m_LampSettingItem.GetItemObj().SetActive(dropCeiling != null && dropCeiling.IsAttachLamp);
        }

        private void OnDelete(RightMenuParamter data)
        {
            DropCeiling dropCeiling = data.userData as DropCeiling;
            if (dropCeiling != null)
            {
                Sington<DropCeilOpera>.Instance().DeleteDropCeiling(dropCeiling);
            }
        }

        /// <summary>
        /// Fills the lamp-strip dialog with the ceiling's sizes and shows it; its OK writes them back.
        /// </summary>
        private void OnLampSetting(RightMenuParamter data)
        {
            DropCeiling dropCeiling = data.userData as DropCeiling;
            if (dropCeiling != null)
            {
                Sington<UIController>.Instance().GetView<SimpleCeilingSettingView>().Init(dropCeiling.Data);
                Sington<UIHelper>.Instance().ShowCeilingLampEditView(true);
            }
        }
    }
}
