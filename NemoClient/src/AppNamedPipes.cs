using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using log4net;
using NemoClient.View.Utils;
using VellaLix.Utils;
using VellaLix.Utils.Common;

namespace NemoClient
{
    /// <summary>
    /// The named pipe between two starts of the program. The first instance listens; a second
    /// instance sends it what it was started with (a torrera:// link, or DOUBLE_CLICK_ICON when
    /// started without one) and exits. Each connection carries one UTF-8 message.
    /// </summary>
    public class AppNamedPipes
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AppNamedPipes).Name);

        public const string DOUBLE_CLICK_ICON = "DOUBLE_CLICK_ICON";
        private const int ConnectTimeout = 1000;

        private static volatile AppNamedPipes mInstance = null;
        private static readonly object lockObj = new object();

        private readonly string mPipeName;
        private Thread mThread = null;
        private volatile bool mThreadRun = false;

        private AppNamedPipes()
        {
            // One pipe per build flavour and per logon session, like the single-instance mutex.
            mPipeName = (VersionUtil.IsPrivateCloudVersion() ? "com.evsalio.windows.app.pipe.private" : "com.evsalio.windows.app.pipe")
                + "." + Process.GetCurrentProcess().SessionId;
        }

        public static AppNamedPipes GetInstance()
        {
            if (mInstance == null)
            {
                lock (lockObj)
                {
                    if (mInstance == null)
                    {
                        mInstance = new AppNamedPipes();
                    }
                }
            }
            return mInstance;
        }

        /// <summary>
        /// Starts listening for other instances.
        /// </summary>
        public void Init()
        {
            if (mThread != null)
            {
                return;
            }
            mThreadRun = true;
            mThread = new Thread(ServerThreadProc) { IsBackground = true, Name = "AppNamedPipes" };
            mThread.Start();
        }

        /// <summary>
        /// Stops listening: the waiting server is woken by an empty connection.
        /// </summary>
        public void UnInit()
        {
            if (mThread == null)
            {
                return;
            }
            mThreadRun = false;
            SendData(string.Empty);
            mThread.Join(ConnectTimeout);
            mThread = null;
        }

        /// <summary>
        /// Hands data to the instance that is already running. Returns false when none listens.
        /// </summary>
        public bool SendData(string data)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", mPipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeout);
                    byte[] bytes = Encoding.UTF8.GetBytes(data);
                    client.Write(bytes, 0, bytes.Length);
                    client.Flush();
                }
                log.Info("---named pipe--- data sent");
                return true;
            }
            catch (Exception e)
            {
                log.Error("---named pipe--- send failed: " + e.Message);
                return false;
            }
        }

        private void ServerThreadProc()
        {
            while (mThreadRun)
            {
                try
                {
                    using (NamedPipeServerStream server = new NamedPipeServerStream(mPipeName, PipeDirection.In, 1))
                    {
                        server.WaitForConnection();
                        string data;
                        using (StreamReader reader = new StreamReader(server, Encoding.UTF8))
                        {
                            data = reader.ReadToEnd();
                        }
                        if (mThreadRun && !string.IsNullOrEmpty(data))
                        {
                            OnDataReceived(data);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("---named pipe--- server error: " + e.Message);
                    Thread.Sleep(ConnectTimeout);
                }
            }
        }

        /// <summary>
        /// Does what the first start would have done with the same argument, in this running
        /// instance: show the window, log in with a link token, join a meeting from a link, finish
        /// a third-party sign-in, or join anonymously with a meeting code.
        /// </summary>
        private void OnDataReceived(string data)
        {
            log.Info("---named pipe--- received: " + LogUtil.Base64Log(data));
            AppUIState state = AppUIState.getIntance();
            if (data.Equals(DOUBLE_CLICK_ICON))
            {
                state.ResponseDoubleClickIcon();
            }
            else if ((data.IndexOf("torrera://wxworklocal") > -1 || data.IndexOf("torrera://joinMeeting") > -1) && App.IsTokenLogin(data))
            {
                state.LinkTokenLoginStart(data);
            }
            else if (data.IndexOf("torrera://joinMeeting") > -1 || data.IndexOf("torrera-private://joinMeeting") > -1)
            {
                state.SchemeCall(data, AppUtils.s_IsPub, !AppUIState.mIsLoginSuccessed);
            }
            else if (data.IndexOf("torrera://OutlookAddin") > -1 || data.IndexOf("torrera://wxworklocal") > -1)
            {
                state.ResponseDoubleClickIcon();
            }
            else if (data.IndexOf("personId=") > -1)
            {
                // the third-party platform's page hands its sign-in back (type, code, personId)
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => state.LoginWindow.ThirdAuthLoginCall(data)));
            }
            else
            {
                state.AnonymousCallNotify(data);
            }
        }
    }
}
