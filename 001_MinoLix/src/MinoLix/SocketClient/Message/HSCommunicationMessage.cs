/*
 * Declares the handler for an incoming communication message given as LitJson data.
 */
using UnityEngine.UI;
using HSNetWork.Http;
using LitJson;
using UnityEngine;
using MinoLix;

namespace MinoLix.SocketClient.Message
{
    public delegate void OnRecCommunicationMsg(JsonData data);
}
