/*
 * Drives HttpConnector against local listeners and checks what reaches the wire: the multipart
 * body of a log upload, the status and body of a PUT, and where a GET goes once a proxy is set.
 * Signed requests end their URL with a sign query parameter. The tests recompute it as Base64
 * SHA-256 over the UTF-8 of the path and query, with the key appended when one is passed, followed
 * by the body's first 100 bytes. SetProxy is a static call whose setting later sendExecute calls
 * use, so the proxy test undoes it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using Xunit;

namespace VellaLix.Tests
{
    public class HttpConnectorTests
    {
        /// <summary>
        /// Hashes the parts as one concatenated byte sequence, the same as a sign over
        /// path-and-query bytes followed by the body prefix; parts of 40 and 100 bytes are hashed
        /// as 140 bytes.
        /// </summary>
        private static string Sha256Base64(params byte[][] parts)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(parts.SelectMany(p => p).ToArray()));
            }
        }

        /// <summary>
        /// Takes everything after the first "sign=" to the end of the raw URL, so it relies on sign
        /// being the last query parameter; "/x?userId=42&amp;sign=abc" gives "abc".
        /// </summary>
        private static string SignOf(string rawUrl)
        {
            return rawUrl.Substring(rawUrl.IndexOf("sign=", StringComparison.Ordinal) + "sign=".Length);
        }

        // Log upload: one form-data part a stream, signed with the key over the path and the body's first 100 bytes.
        [Fact]
        public void HttpPostData_SendsTheMultipartBodySigned()
        {
            // Answers every request with 200 and an empty body; server.Next then returns the
            // request that was received.
            using (TestHttpServer server = new TestHttpServer(r => (200, string.Empty)))
            {
                string pathAndQuery = "/api/rest/v3/log/upload?userId=42";
                // The expected body below puts client.log first, as it was added first.
                Dictionary<string, MemoryStream> data = new Dictionary<string, MemoryStream>
                {
                    { "client.log", new MemoryStream(Encoding.UTF8.GetBytes(new string('x', 150))) },
                    { "sdk.log", new MemoryStream(Encoding.UTF8.GetBytes("line1\r\nline2")) }
                };

                // The full URL goes to the listener, while pathAndQuery is passed separately as
                // the text the sign covers, together with the key.
                Assert.True(HttpConnector.HttpPostData(server.BaseUrl + pathAndQuery, pathAndQuery, 10000, data, "app-key"));

                TestHttpServer.Request request = server.Next();
                Assert.Equal("POST", request.Method);
                // HttpPostData picks the boundary, so it is read back from the Content-Type header
                // as everything after "boundary=".
                string boundary = request.ContentType.Substring(request.ContentType.IndexOf("boundary=", StringComparison.Ordinal) + "boundary=".Length);
                Assert.StartsWith("multipart/form-data; ", request.ContentType);
                // Each part is a delimiter line, a disposition naming the dictionary key as both
                // field and file name, an octet-stream type, a blank line, the raw stream bytes
                // and CRLF; the closing delimiter adds "--" and CRLF. The CRLFs inside sdk.log
                // pass through untouched.
                string expected =
                    "--" + boundary + "\r\nContent-Disposition: form-data; name=\"client.log\"; filename=\"client.log\"\r\nContent-Type: application/octet-stream\r\n\r\n"
                    + new string('x', 150) + "\r\n"
                    + "--" + boundary + "\r\nContent-Disposition: form-data; name=\"sdk.log\"; filename=\"sdk.log\"\r\nContent-Type: application/octet-stream\r\n\r\n"
                    + "line1\r\nline2\r\n"
                    + "--" + boundary + "--\r\n";
                Assert.Equal(expected, request.Body);
                Assert.Equal("42", request.Query["userId"]);
                // The first part's delimiter and headers take 2 + boundary + 114 bytes before the
                // blank line, so the 100 signed body bytes lie entirely in that header text and
                // none of the log content enters the sign.
                Assert.Equal(Sha256Base64(Encoding.UTF8.GetBytes(pathAndQuery + "app-key"), request.BodyBytes.Take(100).ToArray()), SignOf(request.RawUrl));
            }
        }

        // Without a key, a request is signed by the media engine: SHA-256 over the path and query and the data's first 100 bytes.
        [Fact]
        public void SendExecute_SignsThePathAndTheData()
        {
            // A 201 status with a JSON body shows that a non-200 status and the body both come
            // back through HttpResponse.
            using (TestHttpServer server = new TestHttpServer(r => (201, "{\"ok\":true}")))
            {
                // 9 + 120 + 2 = 131 bytes, so the sign's 100-byte cut actually drops part of the
                // body.
                byte[] body = Encoding.UTF8.GetBytes("{\"name\":\"" + new string('n', 120) + "\"}");
                // securityKey stays in the query and is therefore part of the signed text; no
                // separate key is given to sendExecute.
                HttpPut put = new HttpPut(new Uri(server.BaseUrl + "/api/rest/v3/user/profile?securityKey=abc"));
                put.Data = body;

                HttpResponse response = HttpConnector.sendExecute(put);

                Assert.Equal(201, response.Code);
                Assert.Equal("{\"ok\":true}", Encoding.UTF8.GetString(response.Data));
                TestHttpServer.Request request = server.Next();
                Assert.Equal(body, request.BodyBytes);
                // The signed text is the path and query alone, with nothing appended, followed by
                // bytes 0 to 99 of the 131-byte body.
                Assert.Equal(Sha256Base64(Encoding.UTF8.GetBytes("/api/rest/v3/user/profile?securityKey=abc"), body.Take(100).ToArray()), SignOf(request.RawUrl));
            }
        }

        // With a proxy set, requests go through it, unless the request bypasses the proxy.
        [Fact]
        public void SetProxy_SendsRequestsThroughTheProxyUnlessBypassed()
        {
            // Port 0 lets the system pick a free port, read back from LocalEndpoint when the proxy
            // is set.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            string requestLine = null;
            // A minimal proxy that accepts one connection, keeps the request line, reads header
            // lines up to the empty one, then replies and closes. It runs in the background so
            // that it cannot keep the process alive if no request ever arrives.
            Thread proxyThread = new Thread(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    requestLine = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    // Content-Length 7 matches "proxied"; Connection: close tells the client not
                    // to reuse the socket, since this proxy serves only one request.
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nproxied");
                    stream.Write(reply, 0, reply.Length);
                }
            }) { IsBackground = true };
            proxyThread.Start();
            try
            {
                HttpConnector.SetProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);

                // The .test host is a reserved name that does not resolve, so a 200 here can only
                // have come from the proxy.
                HttpResponse viaProxy = HttpConnector.sendExecute(new HttpGet(new Uri("http://rest.server.test/api/rest/v3/version")));

                Assert.Equal(200, viaProxy.Code);
                Assert.Equal("proxied", Encoding.ASCII.GetString(viaProxy.Data));
                // A request sent to a proxy carries the absolute URL in its request line. The sign
                // is appended even though the URL had no query of its own.
                Assert.StartsWith("GET http://rest.server.test/api/rest/v3/version?sign=", requestLine);

                using (TestHttpServer server = new TestHttpServer(r => (200, "direct")))
                {
                    HttpGet direct = new HttpGet(new Uri(server.BaseUrl + "/api/rest/v3/version"));
                    // Bypassproxy sends this one request straight to the local server while the
                    // proxy setting is still in place; the proxy thread has already served its
                    // single connection.
                    direct.Bypassproxy = true;
                    Assert.Equal("direct", Encoding.UTF8.GetString(HttpConnector.sendExecute(direct).Data));
                }
            }
            finally
            {
                // Resets the proxy setting, which outlives this test, before the listener stops.
                HttpConnector.SetProxy(string.Empty, -1);
                proxy.Stop();
            }
        }
    }
}
