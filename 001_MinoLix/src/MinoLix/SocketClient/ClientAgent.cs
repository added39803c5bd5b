/*
 * Keeps the client's socket link to the render server alive while the user is logged in. Init
 * registers handlers for three message types, subscribes to connect results and resolves the
 * server address without connecting, so the first connection starts from Tick through ReConnect.
 * Each later Tick polls for incoming data and sends a heartbeat once more than ten seconds have
 * passed.
 */
using System;
using MinoLix.Manager.ConfigMgr;
using MinoLix.SocketClient.Message;
using MinoLix.Tool;
using MinoLix.UI.Panel;
using UnityEngine;

namespace MinoLix.SocketClient
{
    public class ClientAgent : Sington<ClientAgent>
    {
        private DateTime m_dtLastHeart = DateTime.Now;
        public void Init()
        {
            Sington<MessageMgr>.Instance().RegisterMessage(
                MessageType.RegisterMessage, new RegisterMessage());
            Sington<MessageMgr>.Instance().RegisterMessage(
                MessageType.HeartMessage, new HeartMessage());
            Sington<MessageMgr>.Instance().RegisterMessage(
                MessageType.CommunicationMessage, new CommunicationMessage());
            Sington<SClient>.Instance().RegistEndConnectEvent(OnEndConnect);
            Sington<SClient>.Instance().InitIPAddress(Sington<URLconfig>.Instance().RenderServerUrl,
                Sington<URLconfig>.Instance().RenderServerPort);
        }

        public void Tick()
        {
            if (MinoLix.Impl.Login.IsLogin())
            {
                if (Sington<SClient>.Instance().IsConnected)
                {
                    Sington<SClient>.Instance().Tick();
                    if ((DateTime.Now - m_dtLastHeart).TotalSeconds > 10)
                    {
                        m_dtLastHeart = DateTime.Now;
                        new HeartMessage(Sington<UserHelper>.Instance().SocketID).SendMessage();
                    }
                }
                else if (!Sington<SClient>.Instance().IsConnecting)
                {
                    Sington<SClient>.Instance().ReConnect();
                }
            }
        }

        private void OnEndConnect(bool bConnected)
        {
            if (bConnected)
            {
                // Restarting the interval on connect means the first heartbeat goes out about ten
                // seconds after the link comes up, not on the next Tick.
                m_dtLastHeart = DateTime.Now;
            }
        }
    }
}
