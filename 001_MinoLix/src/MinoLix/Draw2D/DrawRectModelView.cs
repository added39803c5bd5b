/*
 * Panel for the rectangle-drawing tool. It offers a wall-thickness dropdown and a toggle bound to
 * House.Mouse2DAdj, but no line-mode choice. Showing it rebuilds the thickness list from
 * Draw2DModel.LstWallExtents and reapplies the stored index. A chosen thickness is converted from
 * display units by UNIT_RATIO and handed to InnerLineOperation and the current floor's OpLayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Game.InnerLine;
using MinoLix.Utility;

namespace MinoLix.Draw2D
{
    public class DrawRectModelView : ViewPresenter
    {
       

        [SerializeField]
        Dropdown m_WallThickness;
        [SerializeField]
        GameObject m_toggleAdj;

        [SerializeField]
        Text m_Unit;
        protected override void PostInit()                       // 初始化
        {
            base.PostInit();
           
            m_WallThickness.onValueChanged.AddListener(ChangeWallThickness);
            UIEventListener.Get(m_toggleAdj).onClick = OnClickMouseAdjTgl;
        }

        void OnClickMouseAdjTgl(GameObject go)
        {
            // Copies the toggle's current state to House.Mouse2DAdj, which the line panel also
            // reads.
            var check = m_toggleAdj.GetComponent<Toggle>().isOn;
            m_toggleAdj.GetComponent<Toggle>().isOn = check;
            Sington<House>.Instance().Mouse2DAdj = m_toggleAdj.GetComponent<Toggle>().isOn;

        }

        protected override void OnShow()
        {
            base.OnShow();
            m_Unit.text = DefaultProperty.UNIT.ToString();
            m_toggleAdj.GetComponent<Toggle>().isOn = Sington<House>.Instance().Mouse2DAdj;
            InitWallThicknessDropDown();
            // Applied by hand because restoring an unchanged Dropdown.value raises no change
            // event.
            ChangeWallThickness(m_WallThickness.value);
        }

        

        void ChangeWallThickness(int index)             // 改变墙厚
        {
            float fThickness = 0;
            // Labels that fail to parse leave the thickness and the stored index unchanged.
            if (GetFloat(m_WallThickness.options[index].text, out fThickness))
            {
                float fRealThickness = fThickness / DefaultProperty.UNIT_RATIO;
                Sington<InnerLineOperation>.Instance().ExtensionThinck = fRealThickness;
                Sington<House>.Instance().GetCurrentFloor().OpLayer.SetDefaultExtent(fRealThickness);
                // WallThicknessIndex lives on Draw2DModel, so the line panel shows the same
                // selection the next time it opens.
                Sington<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().WallThicknessIndex = index;
            }
        }

        public bool GetFloat(string val, out float result)
        {
            // Returns false with a result of 0 for null or empty input. Other text goes through
            // float.TryParse using the current culture.
            result = 0;
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }
            return float.TryParse(val, out result);
        }

        protected void InitWallThicknessDropDown()      // 初始化改变墙厚
        {
            Draw2DModel Model = Sington<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>();
            List<string> strlists = new List<string>();
            var lstWallExtents = Model.LstWallExtents;
            for (int i = 0; i < lstWallExtents.Count; i++)
            {
                float fval = lstWallExtents[i];
                // Each extent is multiplied by UNIT_RATIO for display. ChangeWallThickness divides
                // by the same ratio, so the two conversions must match.
                strlists.Add((fval * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS));
            }
            m_WallThickness.ClearOptions();
            m_WallThickness.AddOptions(strlists);
            m_WallThickness.value = Model.WallThicknessIndex;
        }
    }
}
