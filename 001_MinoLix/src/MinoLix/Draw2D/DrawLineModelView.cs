/*
 * Panel for the line-drawing tool. Its line-mode dropdown switches between inner-line and
 * center-line drawing. Its thickness dropdown sets the default wall extent, and a toggle mirrors
 * House.Mouse2DAdj. Thickness labels are built from Draw2DModel.LstWallExtents multiplied by
 * UNIT_RATIO. A chosen label is parsed and divided back by UNIT_RATIO before it reaches
 * InnerLineOperation and the floor's OpLayer. The chosen index is kept on Draw2DModel, where
 * DrawRectModelView reads and writes the same value.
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
    public class DrawLineModelView : ViewPresenter
    {
        public enum DrawLineSchema
        {
            DrawLineInner,
            DrawLineCenter,
        };

        [SerializeField]
        Dropdown m_LineModel;

      
        [SerializeField]
        Dropdown m_WallThickness;
        [SerializeField]
        Text m_Unit;
        [SerializeField]
        GameObject m_toggleAdj;

        protected override void PostInit()                       // 初始化
        {
            base.PostInit();
            m_LineModel.onValueChanged.AddListener(ChangeLineModel);
            
            m_WallThickness.onValueChanged.AddListener(ChangeWallThickness);
            UIEventListener.Get(m_toggleAdj).onClick = OnClickMouseAdjTgl;
        }

        /// <summary>
        /// Copies the toggle's current isOn into House.Mouse2DAdj. The toggle keeps the value it
        /// already had.
        /// </summary>
        void OnClickMouseAdjTgl(GameObject go)
        {
            var check = m_toggleAdj.GetComponent<Toggle>().isOn;
            m_toggleAdj.GetComponent<Toggle>().isOn = check;
            Sington<House>.Instance().Mouse2DAdj = m_toggleAdj.GetComponent<Toggle>().isOn;

        }
        
        protected override void OnShow()
        {
            base.OnShow();
            m_Unit.text = DefaultProperty.UNIT.ToString();
            // The toggle is read back from House on each show, so a change made from the rectangle
            // panel also appears here.
            m_toggleAdj.GetComponent<Toggle>().isOn = Sington<House>.Instance().Mouse2DAdj;
            // The list is rebuilt and the stored index restored, and only then is the thickness
            // applied explicitly. Assigning Dropdown.value raises onValueChanged only when the
            // index changes, so without this call an unchanged index would never be pushed to the
            // operations.
            InitWallThicknessDropDown();
            ChangeWallThickness(m_WallThickness.value);
        }
        
        /// <summary>
        /// Matches on the option label text, so the dropdown must offer exactly these two labels;
        /// any other label does nothing. Either mode ends the current vertex operation and begins a
        /// new one so the new mode takes effect at once. The center mode also clears
        /// InnerLineOperation state first.
        /// </summary>
        void ChangeLineModel(int index)
        {
            string label = m_LineModel.options[index].text;
            switch (label)
            {
                case "墙内线":
                    {
                        m_Model.Cast<Draw2DModel>().DragDrawLineModel = DrawLineSchema.DrawLineInner;
                        Sington<UIController>.Instance().GetView<Draw2DView>().EndOpVerTexOperation();
                        Sington<UIController>.Instance().GetView<Draw2DView>().BeginOperation();
                    } break;
                case "墙中线":
                    {
                        m_Model.Cast<Draw2DModel>().DragDrawLineModel = DrawLineSchema.DrawLineCenter;
                        Sington<InnerLineOperation>.Instance().ClearState();
                        Sington<UIController>.Instance().GetView<Draw2DView>().EndOpVerTexOperation();
                        Sington<UIController>.Instance().GetView<Draw2DView>().BeginOperation();
                    } break;
                default: break;
            }
        }

        void ChangeWallThickness(int index)             // 改变墙厚
        {
           float fThickness = 0;
            // If the label does not parse, nothing is applied and the stored index stays as it
            // was.
            if (GetFloat(m_WallThickness.options[index].text, out fThickness))
            {
                // Turns the displayed value back into model units. For example, with a ratio of
                // 1000, the label "240" gives 0.24, the same extent that InitWallThicknessDropDown
                // multiplied up.
                float fRealThickness = fThickness / DefaultProperty.UNIT_RATIO;
                Sington<InnerLineOperation>.Instance().ExtensionThinck = fRealThickness;
                Sington<House>.Instance().GetCurrentFloor().OpLayer.SetDefaultExtent(fRealThickness);
                Sington<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>().WallThicknessIndex = index;
            }
        }

        public bool GetFloat(string val, out float result)
		{
			// Gives false and 0 for null or empty text. Otherwise the result of float.TryParse,
			// which uses the current culture, is returned.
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
            for (int i=0;i< lstWallExtents.Count;i++)
            {
                float fval = lstWallExtents[i];
                // Each extent is scaled to display units and formatted with UNIT_DECIMAL_DIGITS.
                // ChangeWallThickness parses these strings back, so the format must stay
                // parseable.
                strlists.Add((fval * DefaultProperty.UNIT_RATIO).ToString(DefaultProperty.UNIT_DECIMAL_DIGITS));
            }
            m_WallThickness.ClearOptions();
            m_WallThickness.AddOptions(strlists);
            // The stored index must be within the rebuilt list.
            m_WallThickness.value = Model.WallThicknessIndex;
        }
    }
}
