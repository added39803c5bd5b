/*
 * Manages the selected look of groups of UI buttons in two ways: recolouring a group so that one
 * button is tinted as selected, and swapping Image sprites between each button's original normal
 * and highlighted sprites. For the sprite path, AddButtonGroupSpriteCatch must run first, storing
 * the original sprites under the group array's hash code. The set, query and disable methods
 * return silently when that entry is missing. Which buttons count as selected is read back from
 * the sprite currently shown, with no separate record.
 */
using System.Collections.Generic;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Tool
{
    public class ButtonSelected : Sington<ButtonSelected>
    {
        /// <summary>
        /// Original sprites of one button, captured before any swapping so that the normal and
        /// highlighted looks can be restored.
        /// </summary>
        private class ButtonSprites
        {
            public Sprite NormalSprite { get; set; }
            public Sprite HighlightedSprite { get; set; }
            public Sprite PressedSprite { get; set; }
            public Sprite DisabledSprite { get; set; }
        }

        /// <summary>
        /// Keyed by the array's GetHashCode, which for an array is based on the instance, not its
        /// contents, so later calls must pass the same array object. A params call that lists the
        /// buttons builds a new array each time and will not find its entry.
        /// </summary>
        private Dictionary<int, List<ButtonSprites>> m_buttonSpritesCatch = new Dictionary<int, List<ButtonSprites>>();
        /// <summary>
        /// 设置button组中指定索引选中状态且索引之外的按钮为初始状态
        /// </summary>
        /// <param name="curIndex">当前选中的按钮索引，如果是0则当前选中最后一个。</param>
        /// <param name="nomalCol">初始颜色</param>
        /// <param name="pressCol">按下颜色</param>
        /// <param name="highLightCol">高亮颜色</param>
        /// <param name="selectedCol">选取颜色</param>
        /// <param name="btns">btn点击事件GameObject</param>
        public Color m_TextColorHeigh = new Color32(255, 255, 255, 255);
        public Color m_TextColorNormal = new Color32(86, 86, 86, 255);

        Color selectedCol = new Color32(59, 94, 194, 255);
        /// <summary>
        /// The normal tint has alpha 0, so under a colour-tint transition an unselected button's
        /// target graphic is drawn transparent until it is hovered or pressed.
        /// </summary>
        Color nomalCol = new Color32(255, 255, 255, 0);
        Color highLightCol = new Color32(59, 94, 194, 255);
        Color pressCol = new Color32(59, 94, 194, 255);
        /// <summary>
        /// curIndex is 1-based, with 0 meaning the last button: for 3 buttons, 0 picks btns[2] and
        /// 2 picks btns[1]. All buttons are first reset to the normal block and text colour, then
        /// the chosen one gets the selected block, so the two steps must stay in this order. The
        /// ColorBlocks are built from the class's colour fields.
        /// </summary>
        public void SelectedBtnHighLighted(int curIndex, Color nomalCol, Color pressCol, Color highLightCol, Color selectedCol, params GameObject[] btns)
        {
            if (curIndex == 0)
            {
                curIndex = btns.Length;
            }
            // Fields not set here keep their struct defaults, so fadeDuration is 0 and tint
            // changes apply at once.
            ColorBlock normalColor = new ColorBlock()
            {
                normalColor = this.nomalCol,
                pressedColor = this.pressCol,
                highlightedColor = this.highLightCol,
                colorMultiplier = 1.0f
            };
            ColorBlock selectedColor = new ColorBlock()
            {
                normalColor = this.selectedCol,
                pressedColor = this.pressCol,
                highlightedColor = this.highLightCol,
                colorMultiplier = 1.0f
            };
            for (int i = 0; i < btns.Length; i++)
            {
                Button btn = btns[i].GetComponentInChildren<Button>();
                btn.colors = normalColor;


                Text textTem = btns[i].GetComponentInChildren<Text>();
                if (null != textTem)
                {
                    textTem.color = m_TextColorNormal;
                }
            }

            Button btnSetColor = btns[curIndex - 1].GetComponentInChildren<Button>();
            btnSetColor.colors = selectedColor;

            Text text = btns[curIndex - 1].GetComponentInChildren<Text>();
            if (null != text)
            {
                text.color = m_TextColorHeigh;
            }

        }

        /// <summary>
        /// Finds obj by position and passes index + 1, because the index overload treats 0 as the
        /// last button; an object not in btns changes nothing.
        /// </summary>
        public void SelectedBtnHighLighted(GameObject obj, Color nomalCol, Color pressCol, Color highLightCol, Color selectedCol, params GameObject[] btns)
        {
            int objSelectedIndex = 0;
            for (; objSelectedIndex < btns.Length; objSelectedIndex++)
            {
                if (btns[objSelectedIndex].Equals(obj))
                {
                    break;
                }
            }
            if (objSelectedIndex == btns.Length)
            {
                return;  //没有找到指定GameObject
            }
            SelectedBtnHighLighted(objSelectedIndex + 1, this.nomalCol, this.pressCol, this.highLightCol, this.selectedCol, btns);
        }


        /// <summary>
        /// Stores sprites only on the first call for a given array; a repeated call keeps the
        /// earlier capture. The loop stops at the first element without a Button, so the list then
        /// covers only the buttons before it. The normal sprite comes from the Image on the
        /// button's object, the others from its spriteState.
        /// </summary>
        public void AddButtonGroupSpriteCatch(params GameObject[] buttons)
        {
            if (buttons == null)
            {
                return;
            }

            if (!m_buttonSpritesCatch.ContainsKey(buttons.GetHashCode()))
            {
                List<ButtonSprites> lstButtonSprite = new List<ButtonSprites>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    Button button = buttons[i].GetComponent<Button>();
                    if (button == null)
                    {
                        break;
                    }

                    ButtonSprites buttonSprites = new ButtonSprites();
                    buttonSprites.NormalSprite = button.GetComponent<Image>().sprite;
                    buttonSprites.HighlightedSprite = button.spriteState.highlightedSprite;
                    buttonSprites.PressedSprite = button.spriteState.pressedSprite;
                    buttonSprites.DisabledSprite = button.spriteState.disabledSprite;
                    lstButtonSprite.Add(buttonSprites);
                }
                m_buttonSpritesCatch.Add(buttons.GetHashCode(), lstButtonSprite);
            }
        }
        /// <summary>
        /// 设置buttons集合中对应index变化为highlight图
        /// </summary>
        /// <param name="buttons">符合设置的所有buttons集合</param>
        /// <param name="index">需要高亮显示的button对应index</param>
        public void SetButtonImgHighLight(GameObject[] buttons, int index, bool bMutilSelected = false)
        {
            if (buttons == null)
            {
                return;
            }

            int iHashCode = buttons.GetHashCode();
            if (!m_buttonSpritesCatch.ContainsKey(iHashCode) || buttons.Length == 0)
            {
                return;
            }
            // Non-interactable buttons are skipped and keep their sprite. In single mode, every
            // other button is reset to its normal sprite; with bMutilSelected true, the others
            // keep theirs, so several can stay highlighted. An index outside the array highlights
            // nothing and, in single mode, clears all.
            for (int i = 0; i < buttons.Length; i++)
            {
                Button button = buttons[i].GetComponent<Button>();
                if (!button.interactable)
                {
                    continue;
                }

                if (i != index)
                {
                    if (!bMutilSelected)
                    {
                        buttons[i].GetComponent<Image>().sprite = m_buttonSpritesCatch[iHashCode][i].NormalSprite;
                    }

                    continue;
                }
                buttons[i].GetComponent<Image>().sprite = m_buttonSpritesCatch[iHashCode][i].HighlightedSprite;
            }
        }
        /// <summary>
        /// 设置按钮原始样式
        /// </summary>
        public void SetButtonImgNormal(GameObject[] buttons, int index)
        {
            if (buttons == null)
            {
                return;
            }

            int iHashCode = buttons.GetHashCode();
            if (!m_buttonSpritesCatch.ContainsKey(iHashCode) || buttons.Length == 0)
            {
                return;
            }

            // index must lie within the array; a disabled button keeps its current sprite.
            Button button = buttons[index].GetComponent<Button>();
            if (!button.interactable)
            {
                return;
            }
            button.GetComponent<Image>().sprite = m_buttonSpritesCatch[iHashCode][index].NormalSprite;
        }
        /// <summary>
        /// 设置按钮是否可用按钮
        /// </summary>
        public void SetButtonImgDisable(GameObject[] buttons, int index, bool bDisable)
        {
            if (buttons == null)
            {
                return;
            }

            int iHashCode = buttons.GetHashCode();
            if (!m_buttonSpritesCatch.ContainsKey(iHashCode) || buttons.Length == 0)
            {
                return;
            }

            Button button = buttons[index].GetComponent<Button>();
            // Only toggles interactable and leaves the sprites alone; a disabled button is then
            // skipped by the highlight and normal methods.
            if (bDisable)
            {
                button.interactable = false;
            }
            else
            {
                if (!button.interactable)
                {
                    button.interactable = true;
                }
            }
        }
        /// <summary>
        /// Returns each index whose shown sprite equals its stored highlighted sprite, or an empty
        /// array when the group was never registered.
        /// </summary>
        public int[] GetCurrentSelecteds(GameObject[] buttons)
        {
            List<int> lstStore = new List<int>();


            if (buttons == null)
            {
                return new int[0];
            }

            int iHashCode = buttons.GetHashCode();
            if (!m_buttonSpritesCatch.ContainsKey(iHashCode) || buttons.Length == 0)
            {
                return new int[0];
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<Image>().sprite == m_buttonSpritesCatch[iHashCode][i].HighlightedSprite)
                {
                    lstStore.Add(i);
                }
            }

            return lstStore.ToArray();
        }
        /// <summary>
        /// 返回当前选中按钮对应index
        /// </summary>
        public int GetCurrentSelected(GameObject[] buttons)
        {
            if (buttons == null)
            {
                return -1;
            }

            int iHashCode = buttons.GetHashCode();
            if (!m_buttonSpritesCatch.ContainsKey(iHashCode) || buttons.Length == 0)
            {
                return -1;
            }
            // Returns the first highlighted index, or -1 when none is highlighted or the group is
            // unknown.
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<Image>().sprite == m_buttonSpritesCatch[iHashCode][i].HighlightedSprite)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
