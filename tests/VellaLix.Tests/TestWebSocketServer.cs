/*
 * Runs a minimal websocket server over a raw TCP listener on the loopback address, so a test can
 * drive a real client against it. Accept must run first: it takes one connection, reads the HTTP
 * upgrade request, records its target and answers with the computed accept hash. It also sets the
 * shared stream that every later send, receive and wait uses. Outgoing frames are built unmasked
 * by SendFrame, while ReceiveText unmasks incoming frames with the client's four-byte key.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// Test helper: a websocket server on 127.0.0.1 at a free port (Mono's HttpListener accepts no websocket), one
    /// client at a time: the handshake, text frames both ways, and a close with a reason.
    /// </summary>
    public sealed class TestWebSocketServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which the constructor reads back
        /// after Start.
        /// </summary>
        private readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient mClient;
        private Stream mStream;

        public string BaseUrl { get; private set; }
        /// <summary>The path and query of the client's handshake.</summary>
        public string RequestTarget { get; private set; }

        public TestWebSocketServer()
        {
            mListener.Start();
            // LocalEndpoint only holds the assigned port once Start has run.
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)mListener.LocalEndpoint).Port;
        }

        /// <summary>Waits for a client and answers its handshake.</summary>
        public void Accept()
        {
            Task<TcpClient> accept = mListener.AcceptTcpClientAsync();
            // Waits at most ten seconds for a connection, then fails the test.
            Assert.True(accept.Wait(10000), "no websocket client");
            mClient = accept.Result;
            mStream = mClient.GetStream();
            // Bounds every later read, including the byte-by-byte handshake loop, so a silent
            // client raises an IOException instead of hanging.
            mStream.ReadTimeout = 10000;
            StringBuilder request = new StringBuilder();
            // Stops at the blank line that ends the request headers.
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                request.Append((char)mStream.ReadByte());
            }
            // The request line reads like "GET /path?query HTTP/1.1", so the second
            // space-separated token is the target.
            RequestTarget = request.ToString().Split(' ')[1];
            string key = Regex.Match(request.ToString(), "Sec-WebSocket-Key: *(\\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string accept64;
            using (SHA1 sha = SHA1.Create())
            {
                // The accept value is base64 of SHA-1 over the client's key joined with the
                // protocol's fixed GUID, and the client checks it to confirm the upgrade.
                accept64 = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            Write(Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept64 + "\r\n\r\n"));
        }

        public void SendText(string text)
        {
            SendFrame(0x1, Encoding.UTF8.GetBytes(text));
        }

        /// <summary>Closes with status 1000 and the reason given.</summary>
        public void Close(string reason)
        {
            byte[] reasonBytes = Encoding.UTF8.GetBytes(reason);
            byte[] payload = new byte[2 + reasonBytes.Length];
            // Status 1000 in big-endian order is 0x03 0xE8.
            payload[0] = 0x03;
            payload[1] = 0xE8;
            reasonBytes.CopyTo(payload, 2);
            SendFrame(0x8, payload);
        }

        /// <summary>The next text frame from the client (frames of other kinds are skipped).</summary>
        public string ReceiveText()
        {
            while (true)
            {
                byte[] head = Read(2);
                // The low seven bits give the payload length, and 126 means the real length
                // follows in two big-endian bytes.
                long length = head[1] & 0x7F;
                if (length == 126)
                {
                    byte[] ext = Read(2);
                    length = (ext[0] << 8) | ext[1];
                }
                // Client frames are masked, so a four-byte key follows the length, and payload
                // byte i is XORed with key byte i mod 4.
                byte[] mask = Read(4);
                byte[] payload = Read((int)length);
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] ^= mask[i % 4];
                }
                // The opcode sits in the low nibble, with 0x1 meaning text; other frames are read
                // in full and dropped.
                if ((head[0] & 0x0F) == 0x1)
                {
                    return Encoding.UTF8.GetString(payload);
                }
            }
        }

        /// <summary>Whether the client ends the connection within ten seconds (what it sends before is skipped).</summary>
        public bool WaitForClose()
        {
            try
            {
                // Read returns 0 once the client closes its side, while the read timeout surfaces
                // as an IOException and yields false.
                while (mStream.Read(new byte[256], 0, 256) > 0)
                {
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private void SendFrame(int opcode, byte[] payload)
        {
            MemoryStream frame = new MemoryStream();
            // 0x80 sets the FIN bit, so each message goes as one unfragmented frame, and no mask
            // bit is set.
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                // Longer payloads use marker 126 and a 16-bit big-endian length, so 300 bytes
                // gives 126, 0x01, 0x2C.
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            frame.Write(payload, 0, payload.Length);
            Write(frame.ToArray());
        }

        private void Write(byte[] bytes)
        {
            mStream.Write(bytes, 0, bytes.Length);
            mStream.Flush();
        }

        private byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = mStream.Read(buffer, read, count - read);
                // A zero-byte read means the stream ended, so the test fails instead of looping
                // forever.
                Assert.True(n > 0, "the websocket client closed");
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            // The client is null when Accept never ran.
            mClient?.Close();
            mListener.Stop();
        }
    }
}
