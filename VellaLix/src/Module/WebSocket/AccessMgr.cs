using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The client's connection to the access server: a websocket to the address given, else to the access address
    /// of the server config, else to /access on the REST server (ws for http, wss for https or no scheme), with the
    /// session's securityKey. Every message both ways is a JSON envelope {"type": "...", "content": {...}}: the type
    /// is the name, without "on", of a member of IAccessMgrCallbacks, IAnnotationMgrCallbacks or
    /// IWhiteboardMgrCallbacks, and content holds that member's parameters by name. While the connection is wanted a
    /// lost one is made again after a pause; a server that closes with CLIENT_KICKOUT or CLIENT_INVALID_SK ends it.
    /// </summary>
    public class AccessMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(AccessMgr).Name);
        private const int CONNECT_TIMEOUT_MS = 10000;
        private const int RECONNECT_DELAY_MS = 5000;
        private static readonly TimeSpan KEEP_ALIVE = TimeSpan.FromSeconds(30);

        private readonly IAccessMgrCallbacks mCallbacks;
        private readonly IAnnotationMgrCallbacks mAnnotationCallbacks;
        private readonly IWhiteboardMgrCallbacks mWhiteboardCallbacks;
        private readonly RestUris mUris;
        private readonly Dictionary<string, KeyValuePair<MethodInfo, object>> mMessages = new Dictionary<string, KeyValuePair<MethodInfo, object>>();
        private readonly object mLock = new object();
        private readonly object mSendLock = new object();
        private CancellationTokenSource mCancel;
        private ClientWebSocket mSocket;

        public AccessMgr(IAccessMgrCallbacks callbacks, IAnnotationMgrCallbacks annotationCallbacks, IWhiteboardMgrCallbacks whiteboardCallbacks, RestUris uris)
        {
            mCallbacks = callbacks;
            mAnnotationCallbacks = annotationCallbacks;
            mWhiteboardCallbacks = whiteboardCallbacks;
            mUris = uris;
            addMessages(typeof(IAccessMgrCallbacks), callbacks);
            addMessages(typeof(IAnnotationMgrCallbacks), annotationCallbacks);
            addMessages(typeof(IWhiteboardMgrCallbacks), whiteboardCallbacks);
        }

        /// <summary>
        /// The members a message can name: all but the connection's own state.
        /// </summary>
        private void addMessages(Type callbacksType, object callbacks)
        {
            if (callbacks == null)
            {
                return;
            }
            foreach (MethodInfo method in callbacksType.GetMethods().Where(m => !m.Name.EndsWith("ConnChanged")))
            {
                mMessages[method.Name.Substring("on".Length)] = new KeyValuePair<MethodInfo, object>(method, callbacks);
            }
        }

        /// <summary>
        /// Connects, off the calling thread, and keeps the connection until disconnect; null takes the configured
        /// address. A connection that is already wanted stays as it is.
        /// </summary>
        public void connect(string address)
        {
            CancellationTokenSource cancel;
            lock (mLock)
            {
                if (mCancel != null)
                {
                    return;
                }
                cancel = mCancel = new CancellationTokenSource();
            }
            new Thread(() => run(address, cancel)) { Name = "AccessMgr", IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes the connection; the client asked for it, so it is not reported.
        /// </summary>
        public void disconnect()
        {
            lock (mLock)
            {
                mCancel?.Cancel();
                mCancel = null;
            }
        }

        /// <summary>
        /// Sends a message to the server; false when there is no connection.
        /// </summary>
        public bool send(string type, object content)
        {
            ClientWebSocket socket;
            lock (mLock)
            {
                socket = mSocket;
            }
            if (socket == null)
            {
                return false;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonUtil.toJson(new { type, content }));
            try
            {
                lock (mSendLock)
                {
                    socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Warn("send " + type + " failed: " + e.Message);
                return false;
            }
        }

        private void run(string address, CancellationTokenSource cancel)
        {
            while (!cancel.IsCancellationRequested)
            {
                WSError error = session(address, cancel.Token);
                if (cancel.IsCancellationRequested)
                {
                    return;
                }
                report(new WSConnectionStatus { IsConnected = false, ErrorCode = error, LocalIP = string.Empty });
                if (error == WSError.CLIENT_KICKOUT || error == WSError.CLIENT_INVALID_SK)
                {
                    lock (mLock)
                    {
                        if (mCancel == cancel)
                        {
                            mCancel = null;
                        }
                    }
                    return;
                }
                cancel.Token.WaitHandle.WaitOne(RECONNECT_DELAY_MS);
            }
        }

        /// <summary>
        /// One connection: made, reported, its messages handed on until it ends. Returns why it ended: no answer
        /// (HANDSHAKE_TIMEOUT), lost (HB_TIMER_EXPIRED), or closed by the server with the reason it gives.
        /// </summary>
        private WSError session(string address, CancellationToken cancel)
        {
            Uri uri = accessUri(address);
            using (ClientWebSocket socket = new ClientWebSocket())
            {
                socket.Options.KeepAliveInterval = KEEP_ALIVE;
                try
                {
                    using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel))
                    {
                        timeout.CancelAfter(CONNECT_TIMEOUT_MS);
                        socket.ConnectAsync(uri, timeout.Token).GetAwaiter().GetResult();
                    }
                }
                catch (Exception e)
                {
                    log.Warn("connect to " + uri.GetLeftPart(UriPartial.Path) + " failed: " + e.Message);
                    return WSError.HANDSHAKE_TIMEOUT;
                }
                lock (mLock)
                {
                    mSocket = socket;
                }
                try
                {
                    report(new WSConnectionStatus { IsConnected = true, ErrorCode = WSError.NONE, LocalIP = localIp(uri) });
                    string message;
                    while ((message = receive(socket, cancel)) != null)
                    {
                        dispatch(message);
                    }
                    WSError reason;
                    return Enum.TryParse(socket.CloseStatusDescription, out reason) ? reason : WSError.NONE;
                }
                catch (Exception e)
                {
                    log.Warn("access connection lost: " + e.Message);
                    return WSError.HB_TIMER_EXPIRED;
                }
                finally
                {
                    lock (mLock)
                    {
                        if (mSocket == socket)
                        {
                            mSocket = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The next text message, or null when the server closes.
        /// </summary>
        private string receive(ClientWebSocket socket, CancellationToken cancel)
        {
            byte[] buffer = new byte[8192];
            using (MemoryStream message = new MemoryStream())
            {
                WebSocketReceiveResult result;
                do
                {
                    result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel).GetAwaiter().GetResult();
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return null;
                    }
                    message.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);
                return Encoding.UTF8.GetString(message.ToArray());
            }
        }

        /// <summary>
        /// Calls the member the message's type names with the content's values of its parameters; a missing value
        /// is the type's default, and a string parameter takes an object's JSON text.
        /// </summary>
        private void dispatch(string text)
        {
            string type = null;
            try
            {
                JObject message = JObject.Parse(text);
                type = (string)message["type"];
                KeyValuePair<MethodInfo, object> target;
                if (type == null || !mMessages.TryGetValue(type, out target))
                {
                    log.Warn("dispatch, unknown message type: " + type);
                    return;
                }
                JObject content = message["content"] as JObject;
                object[] args = target.Key.GetParameters().Select(p => argument(content?[p.Name], p.ParameterType)).ToArray();
                target.Key.Invoke(target.Value, args);
            }
            catch (Exception e)
            {
                log.Warn("dispatch " + type + " failed", e);
            }
        }

        private static object argument(JToken value, Type type)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string) && (value.Type == JTokenType.Object || value.Type == JTokenType.Array))
            {
                return value.ToString(Formatting.None);
            }
            return value.ToObject(type);
        }

        private void report(WSConnectionStatus status)
        {
            log.Info("access server connected: " + status.IsConnected + ", error: " + status.ErrorCode);
            mCallbacks?.onAccessServerConnChanged(status);
            mAnnotationCallbacks?.onAnnotationServerConnChanged(status);
            mWhiteboardCallbacks?.onWhiteboardServerConnChanged(status);
        }

        /// <summary>
        /// The URL of the access server, asked for again at each connection (the session's key may be new).
        /// </summary>
        private Uri accessUri(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                address = mUris.mServerCofig?.accessServer;
            }
            if (string.IsNullOrEmpty(address))
            {
                address = mUris.getServerAddress() + "/access";
            }
            address = Regex.Replace(address.Contains("://") ? address : "wss://" + address, "^http", "ws", RegexOptions.IgnoreCase);
            UriBuilder builder = new UriBuilder(address);
            if (!string.IsNullOrEmpty(mUris.securityKey))
            {
                string query = builder.Query.TrimStart('?');
                builder.Query = (query.Length > 0 ? query + "&" : string.Empty) + "securityKey=" + Uri.EscapeDataString(mUris.securityKey);
            }
            return builder.Uri;
        }

        /// <summary>
        /// This machine's address on the way to the server.
        /// </summary>
        private static string localIp(Uri uri)
        {
            try
            {
                using (Socket probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    probe.Connect(uri.Host, uri.Port);
                    return ((IPEndPoint)probe.LocalEndPoint).Address.ToString();
                }
            }
            catch (SocketException)
            {
                return string.Empty;
            }
        }
    }
}
