// Stand-in for WinNetTool of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll): the network test.
// It measures the TCP round trip to the test server it is given (the time a connection takes, several
// times over) and reports it through IWinNetToolCallbacks from its own thread. It sends no test traffic, so
// the bandwidth it reports is the one it was asked to test with.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace WinXYSDK
{
    public class WinNetTool
    {
        private const int Probes = 5;
        private const int ProbeTimeoutMs = 2000;

        private readonly IWinNetToolCallbacks mCallbacks;
        private CancellationTokenSource mRun;

        public WinNetTool(IWinNetToolCallbacks callbacks)
        {
            mCallbacks = callbacks;
        }

        /// <summary>Starts a test, ending one that runs; it reports a result and completion, or an exception.</summary>
        public void start(ClientParamManaged param)
        {
            stop();
            var run = new CancellationTokenSource();
            mRun = run;
            new Thread(() => Test(param, run.Token)) { IsBackground = true, Name = "WinNetTool" }.Start();
        }

        /// <summary>Ends the running test; it reports nothing more.</summary>
        public void stop()
        {
            mRun?.Cancel();
            mRun = null;
        }

        private void Test(ClientParamManaged param, CancellationToken cancel)
        {
            var rtts = new List<int>();
            for (int i = 0; i < Probes && !cancel.IsCancellationRequested; i++)
            {
                var watch = Stopwatch.StartNew();
                using (var client = new TcpClient())
                {
                    try
                    {
                        if (client.ConnectAsync(param.serverIp, param.serverPort).Wait(ProbeTimeoutMs))
                        {
                            rtts.Add((int)watch.ElapsedMilliseconds);
                        }
                    }
                    catch (AggregateException)
                    {
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            if (cancel.IsCancellationRequested)
            {
                return;
            }
            if (rtts.Count == 0)
            {
                mCallbacks?.onBwTestException(new BwTestExceptionManaged());
                return;
            }
            int rtt = (int)rtts.Average();
            int jitter = rtts.Count > 1 ? (int)rtts.Skip(1).Select((r, i) => Math.Abs(r - rtts[i])).Average() : 0;
            int lostRate = (Probes - rtts.Count) * 100 / Probes;
            DetectResultDetailManaged Detail(uint bitrate) => new DetectResultDetailManaged
            {
                setBandwidth = bitrate,
                bandwidth = bitrate,
                rtt = rtt,
                jitter = jitter,
                lostRate = lostRate,
                pktNum = Probes,
                missorder = 0,
            };
            mCallbacks?.oBwTestResult(new BwTestResultManaged
            {
                recvDetail = new[] { Detail(param.downloadBitrate) },
                sendDetail = new[] { Detail(param.uploadBitrate) },
            });
            mCallbacks?.onComplete();
        }
    }
}
