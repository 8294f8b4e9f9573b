/*
 * Runs NemoService, built by NemoServiceFactory.createNemoService with one recording observer and
 * a fresh temporary data folder, against local HTTP and WebSocket servers, and reads the expected
 * callbacks' arguments with Next. Each test calls Start once, which keeps the service in mService
 * so Dispose can disconnect the access server and remove the folder. The WebSocket tests use
 * Connect and NextDisconnect, which expect every access server change to come with annotation and
 * whiteboard connection changes. The call test needs no server. The log upload tests open the
 * posted multipart body and unzip it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using Newtonsoft.Json.Linq;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using WinXYSDK;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The facade's calls, access server and log upload as the client starts them: createNemoService with one
    /// observer, the server address pointed at the test's server.
    /// </summary>
    public class MediaServiceTests : IDisposable
    {
        /// <summary>
        /// Records the observer callbacks; mObserver.As&lt;INemoServiceObserver&gt;() is what the
        /// service receives as its observer.
        /// </summary>
        private readonly RecordingCallbacks mObserver = new RecordingCallbacks();
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own data and log
        /// folder, which Dispose deletes.
        /// </summary>
        private readonly string mDataPath = Path.Combine(Path.GetTempPath(), "vellalix-media-" + Guid.NewGuid().ToString("N"));
        private NemoService mService;

        /// <summary>
        /// Passing null leaves the server address as the factory set it, which is enough for the
        /// call test.
        /// </summary>
        private NemoService Start(string serverUrl)
        {
            mService = NemoServiceFactory.createNemoService(mObserver.As<INemoServiceObserver>(), mDataPath, false);
            if (serverUrl != null)
            {
                mService.setServerAddress(new DBAddressInfo { mServerAddress = serverUrl });
            }
            return mService;
        }

        /// <summary>
        /// xUnit calls this after each test: it disconnects the access server if a service was
        /// started, then deletes the data folder recursively, along with any log and dump files in
        /// it.
        /// </summary>
        public void Dispose()
        {
            mService?.accessServerDisconnect();
            if (Directory.Exists(mDataPath))
            {
                Directory.Delete(mDataPath, true);
            }
        }

        // A call through the facade: the engine reports calling-out, then connected, with the conference number
        // dialled as its number and its meeting's; a hang-up disconnects it.
        [Fact]
        public void StartCall_IsConnected_AndHangupEndsIt()
        {
            NemoService service = Start(null);

            // A callee ending in @CONFNO dials a conference number; the part before '@' comes back
            // as both vcnumber and meetingId.
            service.startCall(new MakeCallInfo { callee_uri = "12345@CONFNO", call_mode = (int)CallModeManaged.VIDEO });

            // Each onCallStateUpdated carries a CallStateChangedInfoManaged as its first argument.
            CallStateChangedInfoManaged callingOut = (CallStateChangedInfoManaged)mObserver.Next("onCallStateUpdated")[0];
            Assert.Equal(CallStateManaged.CALL_STATE_CALLING_OUT, callingOut.state);
            Assert.Equal("12345", callingOut.vcnumber);
            Assert.Equal("12345", callingOut.meetingId);
            Assert.Equal(CallStateManaged.CALL_STATE_CONNECTED, ((CallStateChangedInfoManaged)mObserver.Next("onCallStateUpdated")[0]).state);
            // The conference info change that follows the connect is read, but its arguments are
            // not checked.
            mObserver.Next("onConfInfoChanged");
            // While connected, the active index is the one reported at calling-out; after the
            // hang-up it becomes -1.
            Assert.Equal(callingOut.callIndex, service.getActiveCallIndex());

            // The reason passed to hangup comes back as the reason of the disconnected state.
            service.hangup(callingOut.callIndex, "CANCEL");

            CallStateChangedInfoManaged ended = (CallStateChangedInfoManaged)mObserver.Next("onCallStateUpdated")[0];
            Assert.Equal(CallStateManaged.CALL_STATE_DISCONNECTED, ended.state);
            Assert.Equal("CANCEL", ended.reason);
            Assert.Equal(-1, service.getActiveCallIndex());
        }

        /// <summary>
        /// Asks for the access server with null, so the service uses the address derived from the
        /// one set in Start, then lets the server accept. Each connect reports access, annotation
        /// and whiteboard connection changes; the last two are read without checks.
        /// </summary>
        private void Connect(TestWebSocketServer server)
        {
            mService.accessServerConnect(null);
            server.Accept();
            WSConnectionStatus status = (WSConnectionStatus)mObserver.Next("onAccessServerConnChanged")[0];
            Assert.True(status.IsConnected);
            Assert.Equal("127.0.0.1", status.LocalIP);
            mObserver.Next("onAnnotationServerConnChanged");
            mObserver.Next("onWhiteboardServerConnChanged");
        }

        /// <summary>
        /// Reads a disconnect as reported through the three connection callbacks, and returns the
        /// access server status so the caller can check its ErrorCode.
        /// </summary>
        private WSConnectionStatus NextDisconnect()
        {
            WSConnectionStatus status = (WSConnectionStatus)mObserver.Next("onAccessServerConnChanged")[0];
            Assert.False(status.IsConnected);
            mObserver.Next("onAnnotationServerConnChanged");
            mObserver.Next("onWhiteboardServerConnChanged");
            return status;
        }

        // The access server on the REST server's address: a message reaches the callback it names; a kickout is
        // reported and ends the connection, which a new connect makes again.
        [Fact]
        public void AccessServer_HandsOnAMessage_AndAKickoutEndsTheConnection()
        {
            using (TestWebSocketServer server = new TestWebSocketServer())
            {
                Start(server.BaseUrl);
                Connect(server);
                // The access server is reached at /access on the host of the server address.
                Assert.Equal("/access", server.RequestTarget);

                // The message type names the callback; the content's caption object becomes its
                // CaptionNotify argument.
                server.SendText("{\"type\":\"AccessServerCaptionNotify\",\"content\":{\"caption\":{\"content\":\"hello\",\"scroll\":1}}}");
                CaptionNotify caption = (CaptionNotify)mObserver.Next("onAccessServerCaptionNotify")[0];
                Assert.Equal("hello", caption.content);
                Assert.Equal(1, caption.scroll);

                // Closing with the reason CLIENT_KICKOUT is reported as WSError.CLIENT_KICKOUT.
                server.Close("CLIENT_KICKOUT");
                Assert.Equal(WSError.CLIENT_KICKOUT, NextDisconnect().ErrorCode);

                // at once, not after the pause of a retry
                Stopwatch asked = Stopwatch.StartNew();
                Connect(server);
                // The 3000 ms bound covers the server's accept and all three callbacks.
                Assert.True(asked.ElapsedMilliseconds < 3000);
            }
        }

        // A connection the server closes without a reason is reported and made again.
        [Fact]
        public void AccessServer_ClosedConnection_IsMadeAgain()
        {
            using (TestWebSocketServer server = new TestWebSocketServer())
            {
                Start(server.BaseUrl);
                Connect(server);

                // An empty close reason is reported as WSError.NONE.
                server.Close(string.Empty);
                Assert.Equal(WSError.NONE, NextDisconnect().ErrorCode);

                // Connecting on the same server again shows that a new connection can be made
                // after the close.
                Connect(server);
            }
        }

        // A logout ends the access server connection of the user who logs out.
        [Fact]
        public void Logout_EndsTheAccessServerConnection()
        {
            using (TestWebSocketServer server = new TestWebSocketServer())
            using (TestHttpServer rest = new TestHttpServer(r => (200, string.Empty)))
            {
                // The access server URL is given explicitly here, because the WebSocket and REST
                // servers are separate; the REST server answers any request with 200.
                Start(rest.BaseUrl).accessServerConnect(server.BaseUrl + "/access");
                server.Accept();
                Assert.True(((WSConnectionStatus)mObserver.Next("onAccessServerConnChanged")[0]).IsConnected);

                // The argument is passed as given; only the closing of the access connection is
                // checked.
                mService.restLogout("9001");

                // WaitForClose reports whether the client closed the connection.
                Assert.True(server.WaitForClose());
            }
        }

        // Messages that name no callback or are no JSON are dropped; a string parameter takes an object's JSON, a
        // byte array its Base64, a missing parameter its default.
        [Fact]
        public void AccessServer_Messages_BindTheirParametersByName()
        {
            using (TestWebSocketServer server = new TestWebSocketServer())
            {
                Start(server.BaseUrl);
                Connect(server);

                // The unknown type and the non-JSON text must be dropped without ending the
                // connection, or the two messages after them would never reach their callbacks.
                server.SendText("{\"type\":\"NoSuchNotify\",\"content\":{}}");
                server.SendText("not json");
                // uiStateInfo is an object, but the callback's parameter is a string, so the
                // callback gets the object's JSON text.
                server.SendText("{\"type\":\"AccessServerUIStateNotify\",\"content\":{\"uiStateInfo\":{\"showLive\":false}}}");
                // The byte[] parameter is filled from Base64; the callback's second parameter is
                // absent from the content and takes its default, false.
                server.SendText("{\"type\":\"AccessServerCallMsgReceived\",\"content\":{\"callMsg\":\"" + Convert.ToBase64String(new byte[] { 1, 2, 3 }) + "\"}}");

                Assert.Equal("{\"showLive\":false}", mObserver.Next("onAccessServerUIStateNotify")[0]);
                object[] callMsg = mObserver.Next("onAccessServerCallMsgReceived");
                Assert.Equal(new byte[] { 1, 2, 3 }, callMsg[0]);
                Assert.Equal(false, callMsg[1]);
            }
        }

        // An annotation line goes to the access server in pieces: its first point carries the colour and width,
        // its last one width 0 and the line's id; a line of the others comes back to its callback. A whiteboard line
        // and a clear go under the whiteboard's names, and come back to the whiteboard's callbacks.
        [Fact]
        public void AnnotationAndWhiteboardLines_GoThroughTheAccessServer()
        {
            using (TestWebSocketServer server = new TestWebSocketServer())
            {
                Start(server.BaseUrl);
                Connect(server);

                // The first piece has an empty id; the true on the next call marks the piece that
                // ends the line, and "line-1" is sent with it.
                mService.startAnnotationDrawing("#ff6666ff", 4, new List<Point> { new Point(10, 20), new Point(30, 40) }, string.Empty);
                mService.continueAnnotationDrawing(new List<Point> { new Point(50, 60) }, true, "line-1");

                // The two pieces arrive as two messages. The first has the colour and width on its
                // first point, and the second sends its point with width 0.
                JObject first = JObject.Parse(server.ReceiveText());
                Assert.Equal("AnnotationLineDrawed", (string)first["type"]);
                JObject firstData = (JObject)first["content"]["data"];
                Assert.Equal("#ff6666ff", (string)firstData["p"][0]["c"]);
                Assert.Equal(4, (int)firstData["p"][0]["w"]);
                // Points keep their order, so the first message holds (10,20) and then (30,40).
                Assert.Equal(30, (double)firstData["p"][1]["x"]);
                JObject last = JObject.Parse(server.ReceiveText());
                JObject lastData = (JObject)last["content"]["data"];
                // seq ties the last piece to the first piece of the same line.
                Assert.Equal((int)firstData["seq"], (int)lastData["seq"]);
                Assert.Equal(0, (int)lastData["p"][0]["w"]);
                Assert.Equal("line-1", (string)lastData["cid"]);

                // Sending the last piece back, as if from another participant, reaches
                // onAnnotationLineDrawed with its cid.
                server.SendText(last.ToString());
                Assert.Equal("line-1", ((VellaLix.Module.WebSocket.DrawLineResponseData)mObserver.Next("onAnnotationLineDrawed")[0]).cid);

                // A whiteboard line goes out in one message: the first point has width 3, and the
                // last carries width 0, as the last annotation piece does.
                mService.drawWhiteboardLine("#181818ff", 3, new List<Point> { new Point(1, 2), new Point(3, 4) });
                mService.clearWhiteboard();
                JObject board = JObject.Parse(server.ReceiveText());
                Assert.Equal("WhiteboardLineDrawed", (string)board["type"]);
                Assert.Equal(3, (int)board["content"]["data"]["p"][0]["w"]);
                Assert.Equal(0, (int)board["content"]["data"]["p"][1]["w"]);
                JObject clear = JObject.Parse(server.ReceiveText());
                Assert.Equal("WhiteboardAllLinesCleared", (string)clear["type"]);
                server.SendText(board.ToString());
                server.SendText(clear.ToString());
                // Both points of the line come back in the callback's data.
                Assert.Equal(2, ((VellaLix.Module.WebSocket.DrawLineResponseData)mObserver.Next("onWhiteboardLineDrawed")[0]).p.Count);
                mObserver.Next("onWhiteboardAllLinesCleared");
            }
        }

        /// <summary>
        /// A plain byte search that returns the first index at or after from where every pattern
        /// byte matches, or -1 if there is none; the indexed Where compares data[i + k] with
        /// pattern[k].
        /// </summary>
        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i + pattern.Length <= data.Length; i++)
            {
                if (!pattern.Where((b, k) => data[i + k] != b).Any())
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Cuts the zip out of a one-part multipart body. The content starts after the first CRLF
        /// CRLF, which ends the part's headers (+4 skips it), and stops before CRLF plus the
        /// closing delimiter, so the zip is body[start, end). With more than one part, the range
        /// would span all of them.
        /// </summary>
        private static Dictionary<string, string> ZipEntries(TestHttpServer.Request request)
        {
            string boundary = "--" + request.ContentType.Substring(request.ContentType.IndexOf("boundary=", StringComparison.Ordinal) + "boundary=".Length);
            byte[] body = request.BodyBytes;
            int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
            int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n" + boundary + "--"), start);
            using (ZipArchive zip = new ZipArchive(new MemoryStream(body, start, end - start)))
            {
                // The keys are each entry's FullName as stored in the archive, so the nested log
                // is looked up by its relative path.
                return zip.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open()).ReadToEnd());
            }
        }

        // Feedback: the log folder beside the store and the comment, zipped and posted; progress, then the result.
        [Fact]
        public void RestUploadLog_PostsTheLogFolderZippedWithTheComment()
        {
            // One log file sits in a subfolder, so the zip has to keep the folder structure.
            Directory.CreateDirectory(Path.Combine(mDataPath, "log", "sdk"));
            File.WriteAllText(Path.Combine(mDataPath, "log", "client.log"), "client line");
            File.WriteAllText(Path.Combine(mDataPath, "log", "sdk", "engine.log"), "engine line");
            using (TestHttpServer server = new TestHttpServer(r => (200, string.Empty)))
            {
                // restUploadLog zips the log folder under the data path and adds the comment as
                // comment.txt.
                Start(server.BaseUrl).restUploadLog("no sound");

                TestHttpServer.Request request = server.Next();
                Assert.Equal("POST", request.Method);
                Assert.Equal("/api/rest/v3/log/upload", request.Path);
                // The log type travels in the query, not in the body.
                Assert.Equal("LogType_Log", request.Query["type"]);
                Dictionary<string, string> entries = ZipEntries(request);
                Assert.Equal("no sound", entries["comment.txt"]);
                Assert.Equal("client line", entries["client.log"]);
                Assert.Equal("engine line", entries["sdk/engine.log"]);
                // The first four progress callbacks report 0, 45, 90 and 100 as their second
                // argument.
                Assert.Equal(new[] { 0, 45, 90, 100 }, Enumerable.Range(0, 4).Select(i => (int)mObserver.Next("onLogUploadProgress")[1]));
                // The result arguments are the log type, success true and code 0.
                Assert.Equal(new object[] { LogType.LogType_Log, true, 0 }, mObserver.Next("onLogUploadResult"));
            }
        }

        // An audio dump folder is deleted once uploaded, and kept when the upload fails (the client retries it).
        [Theory]
        [InlineData(200, true)]
        [InlineData(500, false)]
        public void RestUploadAudioEnhancement_DeletesTheFolderOnlyOnceUploaded(int status, bool uploaded)
        {
            // The folder handed to the upload; the test checks afterwards whether it still exists.
            string dump = Path.Combine(mDataPath, "AEDumperUpload");
            Directory.CreateDirectory(dump);
            File.WriteAllText(Path.Combine(dump, "mic.pcm"), "pcm");
            using (TestHttpServer server = new TestHttpServer(r => (status, string.Empty)))
            {
                // The type string arrives as the type query parameter and comes back as
                // LogType.LogType_AudioRecord in the result.
                Start(server.BaseUrl).restUploadAudioEnhancement(dump, "LogType_AudioRecord");

                Assert.Equal("LogType_AudioRecord", server.Next().Query["type"]);
                // A successful upload reports three progress callbacks before the result; a failed
                // one reports two, stopping short on status 500.
                for (int i = uploaded ? 3 : 2; i > 0; i--)
                {
                    mObserver.Next("onLogUploadProgress");
                }
                // Status 500 gives a result of false with code -1; status 200 gives true with code
                // 0.
                Assert.Equal(new object[] { LogType.LogType_AudioRecord, uploaded, uploaded ? 0 : -1 }, mObserver.Next("onLogUploadResult"));
                // The folder remains only when the upload failed, so that it can be sent again.
                Assert.Equal(!uploaded, Directory.Exists(dump));
            }
        }
    }
}
