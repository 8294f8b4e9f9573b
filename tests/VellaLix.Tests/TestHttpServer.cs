/*
 * Serves HTTP for tests on a loopback port chosen at start. A background thread takes each
 * request, copies its method, path, query and body into a Request, asks the reply function for a
 * status and body, queues the Request and then writes the answer. Next and HasMore take requests
 * off that queue in arrival order, waiting up to their timeout. Dispose closes the listener, which
 * ends the serving loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// Test helper: an HTTP server on 127.0.0.1 at a free port. It records each request and answers it with the
    /// reply function's status and body.
    /// </summary>
    public sealed class TestHttpServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Path;
            public string RawUrl;
            public NameValueCollection Query;
            public string ContentType;
            public byte[] BodyBytes;
            public string Body { get { return Encoding.UTF8.GetString(BodyBytes); } }
        }

        private readonly HttpListener mListener = new HttpListener();
        private readonly Func<Request, (int status, string body)> mReply;
        private readonly BlockingCollection<Request> mRequests = new BlockingCollection<Request>();

        public string BaseUrl { get; private set; }

        public TestHttpServer(Func<Request, (int status, string body)> reply)
        {
            mReply = reply;
            BaseUrl = "http://127.0.0.1:" + FreePort();
            // HttpListener prefixes must end with a slash; BaseUrl itself has none, so callers
            // append paths such as /probe.
            mListener.Prefixes.Add(BaseUrl + "/");
            mListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binds port 0 so the system picks a free port, then releases it; the listener binds it
        /// afterwards, and a test can also use such a port to reach nothing.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>The next request the server got, in order.</summary>
        public Request Next()
        {
            Request request;
            Assert.True(mRequests.TryTake(out request, 10000), "the server got no request");
            return request;
        }

        public bool HasMore(int waitMs)
        {
            Request request;
            return mRequests.TryTake(out request, waitMs);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    // Close makes GetContext throw, which is how the loop stops.
                    return;
                }
                Request request = new Request
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    RawUrl = context.Request.RawUrl,
                    Query = context.Request.QueryString,
                    ContentType = context.Request.ContentType
                };
                using (MemoryStream body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    request.BodyBytes = body.ToArray();
                }
                (int status, string text) = mReply(request);
                mRequests.Add(request);
                // A null body is sent as empty.
                byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }
}
