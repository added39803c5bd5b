using System.Collections.Generic;
using System.Text;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.HUD
{
    /// <summary>
    /// The always-shown overlay: the recent messages of the HUD model (each for its hold time),
    /// the resource loading and statistics lines, and the console command line, whose text runs
    /// as a console command when editing ends. Shown as the Topmost view once bound.
    /// </summary>
    public class HUDView : ViewPresenter
    {
        [SerializeField]
        private Text m_txtMessages = null;
        [SerializeField]
        private Text m_txtResMessage = null;
        [SerializeField]
        private InputField m_inputCommand = null;

        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.AddInputOnEndEdit(m_inputCommand.gameObject, OnCommand);
            Show(true, ViewType.Topmost);
        }

        /// <summary>
        /// Shows or hides the resource loading and statistics lines.
        /// </summary>
        public void ShowResMessage(bool bShow)
        {
            m_txtResMessage.gameObject.SetActive(bShow);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            m_Model.Cast<HUDModel>().TryPop();
        }

        public override void ApplyModelChanged()
        {
            HUDModel model = m_Model.Cast<HUDModel>();
            StringBuilder sb = new StringBuilder();
            List<HUDModel.HUDMessage> messages = model.GetMessages();
            for (int i = 0; i < messages.Count; i++)
            {
                AppendLine(sb, messages[i]);
            }
            m_txtMessages.text = sb.ToString();

            sb.Length = 0;
            AppendLine(sb, model.GetResLoadingMsg());
            AppendLine(sb, model.GetResStatisticalMsg());
            m_txtResMessage.text = sb.ToString();
        }

        private void OnCommand(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return;
            }
            m_inputCommand.text = "";
            m_Model.Cast<HUDModel>().Exec(strValue);
        }

        /// <summary>
        /// One line in the message's colour (rich text); an empty message adds nothing.
        /// </summary>
        private static void AppendLine(StringBuilder sb, HUDModel.HUDMessage msg)
        {
            if (string.IsNullOrEmpty(msg.strMessage))
            {
                return;
            }
            if (sb.Length > 0)
            {
                sb.Append('\n');
            }
            sb.Append("<color=").Append(ColorName(msg.fontColor)).Append('>').Append(msg.strMessage).Append("</color>");
        }

        private static string ColorName(MessageColor eColor)
        {
            switch (eColor)
            {
                case MessageColor.Black: return "black";
                case MessageColor.Red: return "red";
                case MessageColor.Blue: return "blue";
                case MessageColor.Green: return "green";
                case MessageColor.Yellow: return "yellow";
                default: return "white";
            }
        }
    }
}
