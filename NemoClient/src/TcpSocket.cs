/*
 * Runs one background thread that moves JSON messages over TCP with a single local peer, either as
 * a server that binds, listens and accepts one connection, or as a client that connects to the
 * same endpoint. Init stores the mode and endpoint and starts the thread, SendData writes UTF-8
 * text to whichever socket the mode uses, and UnInit clears the run flag, closes sockets and joins
 * the thread. The receive thread and the accept callback share the socket fields and an
 * AutoResetEvent. Each incoming message is read as a NamedPipeProtocol, and its type decides
 * whether the loop stops or AppUIState handles it. After any exception the sockets are closed and
 * the loop retries after two seconds while the run flag holds.
 */
using log4net;
using NemoClient.ViewModel;
using VellaLix.Utils.Common;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using UICommons.Base;
using static UICommons.Base.Win32;

namespace NemoClient
{
    public class TcpSocket
    {
        /// <summary>
        /// Log lines from this class appear under the class's short name.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(TcpSocket).Name);

        /// <summary>
        /// A message with this type ends the receive loop in both modes; in server mode it also
        /// clears the cached pending message.
        /// </summary>
        private const string EXIT_KAYWORD = "exit";
        public static string TYPE_TORRERA_OUTLOOK_PLUGIN = "TorreraOutlookPlugin";   //Outlook助手会议通知

        private Thread mThread = null;
        /// <summary>
        /// Both receive loops test this flag; UnInit or an exit message sets it to false, and the
        /// thread then ends.
        /// </summary>
        private bool mThreadRun = true;
        /// <summary>
        /// Read again on every pass of the outer loop to pick the server or the client branch.
        /// </summary>
        private bool mServerMode = true;
        private string ipAddr = "127.0.0.1";
        int listenPort = 10001;
        /// <summary>
        /// In server mode this is the listening socket, rebuilt on each accept cycle; in client
        /// mode it is the connected data socket.
        /// </summary>
        Socket mDataSocket = null;
        //建立同客户端连接
        Socket mToClientSocket = null;

        /// <summary>
        /// Built by Init; the server binds to it and the client connects to it.
        /// </summary>
        IPEndPoint localEP = null;

        private static volatile TcpSocket mInstance = null;
        /// <summary>
        /// The accept callback sets this to release the server thread blocked in WaitOne, and
        /// UnInit sets it too. Because it resets automatically, each Set releases a single wait.
        /// </summary>
        private static AutoResetEvent acceptEvent = new AutoResetEvent(false);

        private TcpSocket()
        {
        }

        /// <summary>
        /// Creates the shared instance on first call and returns the same one afterwards.
        /// </summary>
        public static TcpSocket GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new TcpSocket();
            }
            return mInstance;
        }

        public void Init(bool bServerMode = true, int nPort = 10001, string ip = "127.0.0.1")
        {
            mServerMode = bServerMode;
            listenPort = nPort;
            ipAddr = ip;
            // IPAddress.Parse throws on a malformed address, so a bad ip fails here, before any
            // thread starts.
            localEP = new IPEndPoint(IPAddress.Parse(ipAddr), listenPort);
            mThread = new Thread(() =>
            {
                RecvThreadProc();
            });
            mThread.Start();
        }

        public void UnInit()
        {
            // The flag is cleared first so that each loop stops once the blocking call it is in
            // returns or throws.
            mThreadRun = false;
            if (mToClientSocket != null)
            {
                mToClientSocket.Close();
                mToClientSocket = null;
            }

            if (mDataSocket != null)
            {
                if (!mServerMode)
                {
                    // Closing the client socket makes its blocking read fail, so the thread can
                    // reach its loop test.
                    mDataSocket?.Close();
                }
                // In server mode the listener is not closed here; this Set lets a thread still
                // waiting for a peer get past WaitOne.
                acceptEvent.Set();
            }

            if (mThread != null)
            {
                // Blocks until the receive thread has left RecvThreadProc.
                mThread.Join();
                mThread = null;
            }
        }

        /// <summary>
        /// Sends nothing, without an error, when the socket for the current mode is missing or not
        /// connected. No delimiter or length is added, so each string has to be a complete JSON
        /// value for a reader such as MessageReader to split messages.
        /// </summary>
        public void SendData(string dataStr)
        {
            if (mServerMode)
            {
                if (mToClientSocket != null && mToClientSocket.Connected)
                {
                    log.Info("---Tcp Socket---: server send data: " + dataStr);
                    byte[] bSendData = System.Text.Encoding.UTF8.GetBytes(dataStr);
                    mToClientSocket.Send(bSendData);
                }
            }
            else
            {
                if (mDataSocket != null && mDataSocket.Connected)
                {
                    log.Info("---Tcp Socket---: client send data: " + dataStr);
                    byte[] bSendData = System.Text.Encoding.UTF8.GetBytes(dataStr);
                    mDataSocket.Send(bSendData);
                }
            }
        }

        private void RecvThreadProc()
        {
            while (mThreadRun)
            {
                if (mServerMode)
                {
                    try
                    {
                        mDataSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        mDataSocket.Bind(localEP);
                        // A backlog of 1 allows a single pending connection.
                        mDataSocket.Listen(1);
                        // The callback stores the accepted socket in mToClientSocket; WaitOne then
                        // holds this thread until that happens or UnInit sets the event.
                        mDataSocket.BeginAccept(new AsyncCallback(AcceptAsyncCallback), mDataSocket);
                        acceptEvent.WaitOne();
                        JsonTextReader reader = MessageReader(mToClientSocket);

                        while (mThreadRun)
                        {
                            // Checked before every read. When the peer is gone, both sockets are
                            // closed and the inner loop breaks, so the outer loop binds a fresh
                            // listener and waits for a new peer.
                            if (IsSocketConnected(mToClientSocket) == false)
                            {
                                if (mToClientSocket != null)
                                {
                                    mToClientSocket.Close();
                                    mToClientSocket = null;
                                }

                                if (mDataSocket != null)
                                {
                                    mDataSocket.Close();
                                    mDataSocket = null;
                                }
                                
                                break;
                            }

                            // Read returns false at the end of the stream; the next pass then
                            // finds the socket disconnected.
                            if (reader.Read())
                            {
                                // Deserializes the whole object the reader is now positioned on.
                                NamedPipeProtocol msg = new JsonSerializer().Deserialize<NamedPipeProtocol>(reader);
                                log.Info("---Tcp Socket---: server recv data: " + JsonUtil.toJson(msg));

                                if (msg.type.Equals(EXIT_KAYWORD))
                                {
                                    log.Info("---Tcp Socket---: server Exit.");
                                    AppUIState.getIntance().OutlookMsgCache = null;
                                    mThreadRun = false;
                                    break;
                                }

                                if (msg.type.Equals(TYPE_TORRERA_OUTLOOK_PLUGIN))
                                {
                                    // When login has already succeeded, the message is handled at
                                    // once on this thread.
                                    if (AppUIState.mIsLoginSuccessed)
                                    {
                                        AppUIState.getIntance().OutlookPluginMessageProc(msg);
                                    }
                                    else //not login, login first
                                    {
                                        log.Info($"outLookAddin call login auto; LoginSuccessed:{AppUIState.mIsLoginSuccessed}");
                                        // Otherwise the work runs on the UI thread. The message is
                                        // cached, a handler that processes the cached message on
                                        // the main window's ContentRendered is attached, and login
                                        // starts if the login window is loaded. The cache is
                                        // cleared in a later dispatcher pass, after the handler
                                        // has run.
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            AppUIState.getIntance().OutlookMsgCache = msg;
                                            AppUIState.getIntance().MainControlWindow.ContentRendered += (object s, EventArgs e) =>
                                            {
                                                if (AppUIState.getIntance().OutlookMsgCache != null)
                                                {
                                                    AppUIState.getIntance().OutlookPluginMessageProc(AppUIState.getIntance().OutlookMsgCache);
                                                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                    {
                                                        AppUIState.getIntance().OutlookMsgCache = null;
                                                    }));
                                                }
                                            };

                                            if (AppUIState.getIntance().LoginWindow.IsLoaded)
                                                AppUIState.getIntance().LoginWindow.NormalLogin_Click(null, null);
                                        }));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure in accept, read or deserialize ends here. Both sockets are
                        // closed and the thread pauses for two seconds before the outer loop tries
                        // again.
                        log.Info($"---Tcp Socket---： server exception Message: {e.Message}");
                        if (mToClientSocket != null)
                        {
                            mToClientSocket.Close();
                            mToClientSocket = null;
                        }

                        if (mDataSocket != null)
                        {
                            mDataSocket.Close();
                            mDataSocket = null;
                        }

                        Thread.Sleep(2000);
                    }
                }
                else 
                {
                    try
                    {
                        mDataSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // Connect blocks, and a refused connection throws, which leads to the
                        // two-second retry below.
                        mDataSocket.Connect(localEP);

                        if (mThreadRun && mDataSocket.Connected)
                        {
                            JsonTextReader reader = MessageReader(mDataSocket);
                            while (mThreadRun && mDataSocket.Connected)
                            {
                                //接收服务器返回的数据
                                if (reader.Read())
                                {
                                    NamedPipeProtocol msg = new JsonSerializer().Deserialize<NamedPipeProtocol>(reader);
                                    log.Info("---Tcp Socket---: client recv data: " + JsonUtil.toJson(msg));
                                    if (msg.type.Equals(EXIT_KAYWORD))
                                    {
                                        log.Info("---Tcp Socket---: server Exit.");
                                        mThreadRun = false;
                                        break;
                                    }

                                    if (msg.type.Equals(TYPE_TORRERA_OUTLOOK_PLUGIN))
                                    {
                                        // In client mode plugin messages are handled at once,
                                        // without checking login.
                                        AppUIState.getIntance().OutlookPluginMessageProc(msg);
                                    }
                                }
                            }
                        }
                        else if (!mDataSocket.Connected)
                        {
                            // Waits half a second before the outer loop makes a new socket and
                            // connects again.
                            Thread.Sleep(500);
                        }
                    }
                    catch (Exception e)
                    {
                        log.Info($"---Tcp Socket--- client exception Message: {e.Message}");
                        if (mDataSocket != null)
                        {
                            mDataSocket.Close();
                            mDataSocket = null;
                        }

                        Thread.Sleep(2000);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. If EndAccept throws, the error is logged and the event is
        /// not set.
        /// </summary>
        private void AcceptAsyncCallback(IAsyncResult ar)
        {
            try
            {
                Socket listener = (Socket)ar.AsyncState;
                mToClientSocket = listener.EndAccept(ar);
                acceptEvent.Set(); //获取到socket后解除线程阻塞
            }
            catch (Exception ex)
            {
                log.Error($"AcceptAsyncCallback,ex:{ex}");
            }            
        }

        // The stream carries JSON messages back to back: the reader takes one whole message at a time, however
        // the reads split or join them.
        private static JsonTextReader MessageReader(Socket s)
        {
            // Dates are not parsed, so date-like strings in data arrive unchanged as strings.
            return new JsonTextReader(new StreamReader(new NetworkStream(s), System.Text.Encoding.UTF8))
            {
                SupportMultipleContent = true,
                DateParseHandling = DateParseHandling.None
            };
        }

        private bool IsSocketConnected(Socket s)
        {
            // && binds tighter than ||. A peer that has closed makes Poll report readable with
            // Available at 0, so the method returns false. Pending data gives Poll true with
            // Available above 0, so the socket still counts as connected. The timeout is 1000
            // microseconds.
            if (s.Poll(1000, SelectMode.SelectRead) && (s.Available == 0) || !s.Connected)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Three string fields with no behavior of their own.
    /// </summary>
    public class AppointmentPARAM
    {
        public string meetingUrl;
        public string cloudMeetingNum;
        public string phoneMeetingNum;
    }

    /// <summary>
    /// The shape of every message read by the receive loops; type picks the handling, and the whole
    /// object is passed on to OutlookPluginMessageProc.
    /// </summary>
    public class NamedPipeProtocol
    {
        public string messageId;
        public string type;
        public string subtype;
        public string data;
    }

    /// <summary>
    /// String codes for message kinds. TcpSocket itself branches only on type, using its own two
    /// constants.
    /// </summary>
    public class MessageType
    {
        public static string TorreraWithoutLogin = "TORRERA_WITHOUT_LOGIN"; //Xylink未登录状态
        public static string GetShareInfo = "OL_GET_SHAREINFO";//获取会议分享信息
        public static string CreateMeeting = "OL_CREATEMEETING";//创建预约会议
        public static string StartMeeting = "OL_START_MEETING";//即时会议
        public static string CancelMeeting = "OL_CANCEL_MEETING";//取消预约取会议
    }
}
