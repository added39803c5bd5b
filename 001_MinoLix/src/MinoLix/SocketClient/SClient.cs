/*
 * Manages one IPv4 TCP connection to a server and moves raw bytes over it. The host and port are
 * resolved into a cached address; ConnectServer starts an asynchronous connect whose completion
 * reports the result to the end-connect handlers and then sends a RegisterMessage with the user's
 * socket id. After that, SendMessage writes bytes and Tick, called regularly by the owner, reads
 * up to 1024 bytes at a time into MessageMgr. A failed select, send or receive, or a zero-byte
 * receive, closes the socket and raises the disconnect handlers; ReConnect discards the old socket
 * and starts a fresh connect.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using MinoLix.SocketClient.Message;
using MinoLix.Tool;
using UnityEngine;
namespace MinoLix.SocketClient
{
    class SClient : Sington<SClient>
    {
        /// <summary>
        /// Cached server address; when null, the parameterless ConnectServer resolves it from
        /// m_strHost and m_nPort first.
        /// </summary>
        private IPAddress m_ipAddr;
        private Socket m_socketClient;
        private string m_strHost;
        private Action<bool> m_onEndConnect;
        private Action m_onDisConnect;
        /// <summary>
        /// True from the start of a connect attempt until OnEndConnect or DisConnectServer clears
        /// it; ClientAgent only reconnects while it is false.
        /// </summary>
        private bool m_bConnecting;
        /// <summary>
        /// Holds the result of sending the RegisterMessage after connecting; cleared on disconnect
        /// and on reconnect.
        /// </summary>
        private bool m_bRegist;

        public bool IsConnected
        {
            // Socket.Connected reflects the last socket operation, so a dropped peer shows up here
            // once Tick or SendMessage fails and the socket is closed and set to null.
            get { return null != m_socketClient && m_socketClient.Connected; }
        }

        public bool IsConnecting
        {
            get { return m_bConnecting; }
        }

        public bool IsRegist
        {
            get { return m_bRegist; }
        }

        public void ConnectServer(IPAddress ipr)
        {
            m_ipAddr = ipr;
            ConnectServer();
        }
        public void ConnectServer(String strHost,int port)
        {
            m_strHost = strHost;
            m_nPort = port;
            IPAddress[] ipHostAddresses = null;
            try
            {
                ipHostAddresses = Dns.GetHostAddresses(strHost);
            }
            catch (Exception exception)
            {
                Debug.Log(exception.Message);
                // A DNS failure calls the subscribers directly rather than through OnEndConnect,
                // so m_bConnecting keeps whatever value it had.
                if (null != m_onEndConnect)
                {
                    m_onEndConnect(false);
                }
                return;
            }
            // Only the first resolved address is tried.
            ConnectServer(ipHostAddresses[0]);
        }

        /// <summary>
        /// Resolves and caches the first address for the host without connecting; returns false,
        /// leaving the cached address unchanged, when DNS returns nothing or throws.
        /// </summary>
        public bool InitIPAddress(String strHost, int port)
        {
            m_strHost = strHost;
            m_nPort = port;
            IPAddress[] ipHostAddresses = null;
            try
            {
                ipHostAddresses = Dns.GetHostAddresses(strHost);
                if (ipHostAddresses.Length < 1)
                {
                    Debug.LogError("DNS GetHouseAddress'count less then one");
                    return false;
                }
                m_ipAddr = ipHostAddresses[0];
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogErrorFormat("DNS GetHouseAddress happen some error!!!  ex : {0}", exception.Message);
                return false;
            }
        }

        public void RegistEndConnectEvent(Action<bool> onEndConnect)
        {
            // Handlers are combined, so registering the same method twice makes it run twice for
            // each connect result.
            m_onEndConnect += onEndConnect;
        }

        public void RegistDisconnectEvent(Action onDisconnect)
        {
            m_onDisConnect += onDisconnect;
        }
        public void ConnectServer()
        {
            // Set before anything can fail, so a Tick arriving during the attempt does not start a
            // second one.
            m_bConnecting = true;
            m_socketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                if (null == m_ipAddr)
                {
                   if (!InitIPAddress(m_strHost, m_nPort))
                   {
                       OnEndConnect(false);
                   }
                }
                IPEndPoint ipr = new IPEndPoint(m_ipAddr, m_nPort);
                // BeginConnect returns at once; Connect runs when the attempt finishes, usually on
                // a thread other than the caller's.
                m_socketClient.BeginConnect(ipr, new AsyncCallback(Connect), m_socketClient);
            }
            catch (Exception e)
            {
                Debug.Log("  ￥￥￥￥￥￥￥￥   连接服务器  失败  :   "+e.Message);
                OnEndConnect(false);
            }
        }

        private void Connect(IAsyncResult iar)
        {
            Socket client = (Socket) iar.AsyncState;
            try
            {
                client.EndConnect(iar);
                // Subscribers hear the result before registration is attempted, so ClientAgent
                // restarts its heartbeat timer even if the register send then fails.
                OnEndConnect(client.Connected);
                Debug.Log(" ￥￥￥￥￥￥￥￥  连接服务器  成功！   ￥￥￥￥￥￥￥￥   IP : "+m_ipAddr.ToString());
                if (client.Connected)
                {
                   
                    var cus = new Dictionary<string, string>();
                    // The register message carries the user's socket id and no extra fields.
                    RegisterMessage message = new RegisterMessage(
                        Sington<UserHelper>.Instance().SocketID, cus);
                    // m_bRegist takes the result of sending; false closes the connection at once.
                    m_bRegist = message.SendMessage();
                    if (!m_bRegist)
                    {
                        DisConnectServer();
                    }
                }
            }
            catch (Exception e)
            {
                OnEndConnect(false);
                Debug.Log(e.ToString());
            }
        }

        private void OnEndConnect(bool bConnect)
        {
            // Cleared first so a throwing handler cannot leave the client stuck in the connecting
            // state; handler exceptions are logged and do not escape into the socket callback.
            m_bConnecting = false;
            try
            {
                if (null != m_onEndConnect)
                {
                    m_onEndConnect(bConnect);
                }
            }
            catch(Exception ex)
            {
                Debug.LogWarningFormat("Some exception happen when called OnEndConnect function. ex : {0}", ex.Message);
            }
        }

        private void OnDisconnect()
        {
            try
            {
                // Registration belongs to a live connection, so it is reset before the handlers
                // run.
                m_bRegist = false;
                if (null != m_onDisConnect)
                {
                    m_onDisConnect();
                }
            }
            catch(Exception ex)
            {
                Debug.LogWarningFormat("Some exception happen when called OnDisconnect function. ex : {0}", ex.Message);
            }
        }

        public void DisConnectServer()
        {
            try
            {
                if (null != m_socketClient)
                {
                    m_socketClient.Close();
                    m_socketClient = null;
                }
                m_bConnecting = false;
            }
            catch (Exception ex)
            {
                Debug.LogWarning(String.Format("SClient SendMessage Exception : {0}, \ncallback: {1}", ex.Message, ex.StackTrace));
            }
            // Runs after the try, so handlers are notified even when Close throws.
            OnDisconnect();
        }


        public bool SendMessage(byte[] data)
        {
            // Null data sends nothing and still reports success.
            if (null != data)
            {
                try
                {
                    List<Socket> lstTemp = new List<Socket>();
                    lstTemp.Add(m_socketClient);
                    // Waits at most 5 microseconds for the socket to become writable; Select
                    // removes it from the list when it is not, which counts as a failure and
                    // closes the connection.
                    Socket.Select(null, lstTemp, null, 5);
                    if (lstTemp.Count == 1)
                    {
                        // Sends the whole buffer with no socket flags.
                        lstTemp[0].Send(data, data.Length, 0);
                    }
                    else
                    {
                        Debug.LogError("SClient write socket'count error!!!");
                        DisConnectServer();
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("SClient Write Exception : {0} StackTrace : {1}", ex.Message, ex.StackTrace);
                    DisConnectServer();
                    return false;
                }
            }
            return true;
        }

        public void Tick()
        {
            if (!IsConnected)
            {
                return;
            }
            List<Socket> socketList = new List<Socket>();
            socketList.Add(m_socketClient);
            try
            {
                // Polls for readable data for at most 3 microseconds, so Tick returns quickly when
                // nothing has arrived.
                Socket.Select(socketList, null, null, 3);
                if (socketList.Count == 1)
                {
                    Socket socket = socketList[0];
                    byte[] recBytes = new byte[1024];
                    // Select reported the socket readable, so Receive returns without waiting; at
                    // most 1024 bytes are read per Tick and the rest stays buffered for later
                    // ticks.
                    int receiveLength = socket.Receive(recBytes);
                    if (receiveLength > 0)
                    {
                        try
                        {
                            // Errors while handling the bytes are logged but keep the connection
                            // open, unlike the socket errors caught below.
                            MessageMgr.Instance().Recv(recBytes, receiveLength);
                        }catch(Exception ex)
                        {
                            Debug.Log("SClient MessageMgr.Recv Exception : " + ex.Message);
                        }
                    }
                    else
                    {
                        // A readable socket that yields zero bytes means the peer closed the
                        // connection.
                        DisConnectServer();
                        return;
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.Log("SClient Exception : " + ex.Message);
                DisConnectServer();
                return;
            }
        }

        public void ReConnect()
        {
            // Marked connecting before the old socket is torn down, so IsConnecting stays true for
            // the whole restart.
            m_bConnecting = true;
            m_bRegist = false;
            if (null != m_socketClient)
            {
                if (m_socketClient.Connected)
                {
                    // Shutdown and Disconnect apply only to a connected socket; a socket that
                    // never connected is just closed.
                    m_socketClient.Shutdown(SocketShutdown.Both);
                    m_socketClient.Disconnect(false);
                }
                m_socketClient.Close();
                m_socketClient = null;
            }
            // ConnectServer creates a new socket and reuses the cached address.
            ConnectServer();
        }

        //http://stackoverflow.com/questions/2661764/how-to-check-if-a-socket-is-connected-disconnected-in-c
        private bool IsSocketConnected()
        {
            // Probes the link with a zero-byte send in non-blocking mode, and the finally block
            // restores the caller's blocking mode whatever happens.
            bool connectState = true;
            bool oldState = m_socketClient.Blocking;
            try
            {
                byte[] tmp = new byte[1];
                m_socketClient.Blocking = false;
                m_socketClient.Send(tmp, 0, 0);
                connectState = true;
            }
            catch (SocketException e)
            {
                // 10035 == WSAEWOULDBLOCK
                if (e.NativeErrorCode.Equals(10035))
                {
                    // A send that would block still means the connection is alive; any other
                    // socket error is taken as disconnected.
                    connectState = true;
                }
                else
                {
                    connectState = false;
                }
            }
            finally
            {
                m_socketClient.Blocking = oldState;
            }
            return connectState;
        }

        /// <summary>
        /// Stays -1 until InitIPAddress or ConnectServer(host, port) sets it; the parameterless
        /// ConnectServer uses whatever value it holds.
        /// </summary>
        private int m_nPort = -1;
    }
}
