/*
 * Sends HTTP requests with HttpWebRequest and signs each URL by appending a Base64 sign parameter
 * computed by RestStringSign. connect is the core path: signUri adds the signature,
 * createWebRequest applies the shared proxy settings, the body is written, and the response is
 * buffered into an HttpResponse, or a 504 response is made when nothing came back. The send and
 * post methods either call connect directly or hand it to one of two static Handler objects and
 * then pass the result to the caller's callback. HttpPostData is a separate multipart upload path
 * that signs a prefix of the body with a key and returns only true or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Threading;
using log4net;
using VellaLix.Utils.http;
using System.Net.Sockets;

namespace VellaLix.Utils.Common
{
    public class HttpConnector
    {
        /// <summary>
        /// Two static Handler objects. postRunAction and postExecute go through thread1, while the
        /// second-thread, delayed and content-receive methods go through thread2; shutdown stops
        /// both.
        /// </summary>
        private static Handler thread1 = new Handler("HttpRun0");
        private static Handler thread2 = new Handler("HttpRun1");

        private static ILog log = LogManager.GetLogger(typeof(HttpConnector).Name);

        /// <summary>
        /// Shared proxy configuration that createWebRequest reads for every new request; a port of
        /// -1 or an empty host means no proxy is set.
        /// </summary>
        private static string mProxyHost = string.Empty;
        private static int mProxyPort = -1;
        /// <summary>
        /// Maximum number of leading body bytes that HttpPostData feeds into its signature; the
        /// keyed RestStringSign.sign also caps its data input at 100 bytes.
        /// </summary>
        private const int SIGN_DATA_MAX_LEN = 100;

        /// <summary>
        /// Affects only requests created after the call, because createWebRequest reads these
        /// fields each time. A null host is stored as empty, which disables the proxy whatever the
        /// port is.
        /// </summary>
        public static void SetProxy(string host, int port)
        {
            host = host == null ? string.Empty : host;
            mProxyHost = host;
            mProxyPort = port;
        }

        public static void shutdown()
        {
            thread1.shutdown();
            thread2.shutdown();
        }

        /// <summary>
        /// Adds a handler to the process-wide ServicePointManager callback that accepts a server
        /// certificate only when SslPolicyErrors is None and logs the details otherwise. Each call
        /// adds another handler.
        /// </summary>
        public static void initServerAuthCallback()
        {
            ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert,
                System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors error)
            {
                if (error == SslPolicyErrors.None)
                {
                    return true;
                }
                else
                {
                    log.Error("Fail to auth server:sender=" + sender + ", cert=" + cert + ", error=" + error);
                    return false;
                }
            };
        }


        /// <summary>
        /// Builds a multipart/form-data body in memory from data, signs it and POSTs it to url.
        /// Each dictionary entry becomes one part whose form name and file name are both the key;
        /// its whole MemoryStream is written with WriteTo, so the stream's Position does not
        /// matter. Returns true only for a 2xx response, and false if writing the body fails.
        /// timeOut goes to HttpWebRequest.Timeout unchanged, so it is in milliseconds, unlike
        /// connect's seconds.
        /// </summary>
        public static bool HttpPostData(string url, string pathAndQuery, int timeOut, Dictionary<string, MemoryStream> data, string key)
        {
            HttpWebRequest oRequest = null;
            // The boundary is built from the current tick count in hex. It must match the boundary
            // parameter set in ContentType below.
            string flag = "---------------" + DateTime.Now.Ticks.ToString("x");
            byte[] strBoundary = Encoding.ASCII.GetBytes("--" + flag + "\r\n");
            byte[] strLineBreak = Encoding.ASCII.GetBytes("\r\n");
            byte[] strEndBoundary = Encoding.ASCII.GetBytes("--" + flag + "--\r\n");


            using (MemoryStream bodyData = new MemoryStream())
            {
                foreach (KeyValuePair<string, MemoryStream> kvp in data)
                {
                    bodyData.Write(strBoundary, 0, strBoundary.Length);
                    string tmp = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                    kvp.Key, kvp.Key);
                    byte[] bytesTmp = Encoding.UTF8.GetBytes(tmp);
                    bodyData.Write(bytesTmp, 0, bytesTmp.Length);
                    kvp.Value.WriteTo(bodyData);
                    bodyData.Write(strLineBreak, 0, strLineBreak.Length);
                }
                bodyData.Write(strEndBoundary, 0, strEndBoundary.Length);
                // Only up to the first 100 bytes of the complete body, starting with the first
                // boundary line, are signed. A 30-byte body gives signUrlLen 30; a 5000-byte body
                // gives 100.
                long signUrlLen = Math.Min(bodyData.Length, SIGN_DATA_MAX_LEN);
                byte[] bytes = new byte[signUrlLen];
                _ = bodyData.Position = 0;
                _ = bodyData.Read(bytes, 0, (int)signUrlLen);
                string signUrl = generateSign(pathAndQuery, bytes, key);
                // The signature is appended with '&', so url is expected to already contain a
                // query string.
                url = url + "&sign=" + signUrl;
                oRequest = createWebRequest(url);

                oRequest.Method = "POST";
                oRequest.Timeout = timeOut;
                oRequest.ContentType = "multipart/form-data; boundary=" + flag;
                // ContentLength is the full buffered body, so the copy loop below must write
                // exactly bodyData.Length bytes.
                oRequest.ContentLength = bodyData.Length;
                Stream strm = null;
                try
                {
                    strm = oRequest.GetRequestStream();
                    _ = bodyData.Position = 0;
                    int byteRead = 0;
                    byte[] buffer = new byte[1024];
                    while ((byteRead = bodyData.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        strm.Write(buffer, 0, byteRead);
                    }
                }
                catch (Exception e)

                {
                    log.Warn("HttpPostData fail " + e.Message);
                    // Before this return, the finally block closes the request stream and the
                    // using block disposes bodyData.
                    return false;
                }
                finally
                {
                    strm?.Close();
                }
            }

            if (oRequest == null)
            {
                return false;
            }

            HttpWebResponse oResponse = null;
            bool result = false;

            try
            {
                // GetResponse throws WebException for statuses such as 404. The catch keeps
                // e.Response only so that the finally block can close it, and result stays false.
                oResponse = (HttpWebResponse)oRequest.GetResponse();
                int statue = (int)oResponse.StatusCode;
                if (statue < 300 && statue >= 200)
                {
                    result = true;
                }
            }
            catch (WebException e)
            {
                oResponse = (HttpWebResponse)e.Response;
            }
            finally
            {
                oResponse?.Close();
            }

            // Abort releases the request after its response has been closed.
            oRequest.Abort();

            return result;
        }

        private static string generateSign(string pathAndQuery, byte[] data, string key)
        {
            byte[] signData = RestStringSign.sign(pathAndQuery, data, key);
            string appSigB64 = Convert.ToBase64String(signData);
            return appSigB64;
        }

        /// <summary>
        /// Runs cmd through thread1, the same Handler that postExecute uses.
        /// </summary>
        public static void postRunAction(Action cmd)
        {
            thread1.postAction(cmd);
        }

        /// <summary>
        /// Runs connect on the caller's thread with an empty key, so signUri uses the native
        /// keyless signature. timeout is in seconds.
        /// </summary>
        public static HttpResponse sendExecute(HttpRequest request, int timeout = 30, Action<long> onDataSendLen = null)
        {
            return connect(request, string.Empty, timeout, onDataSendLen);
        }

        /// <summary>
        /// Runs connect through thread1 and passes the result to onDone. onDone can receive null
        /// when the request failed and no RespCallbackData was set. An exception from onDone is
        /// caught and logged at Info level, with the response headers when there is a response.
        /// </summary>
        public static void postExecute(HttpRequest request, Action<HttpResponse> onDone, int timeout = 30,
            Action<long> onDataSendLen = null)
        {
            thread1.postAction(() =>
            {
                HttpResponse resp = null;
                resp = connect(request, string.Empty, timeout, onDataSendLen);
                try
                {
                    onDone(resp);
                }
                catch (Exception e)
                {
                    if (resp != null)
                    {
                        log.Info("HttpConnector, exception in onDone, response headers:" + resp.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in onDone, exception:" + e.StackTrace);
                }
            });
        }

        /// <summary>
        /// Same as postExecute, but it uses thread2 with postActionDelay and has no upload progress
        /// callback.
        /// </summary>
        public static void postExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> onDone, int timeout, double delay = 0)
        {
            thread2.postActionDelay(() =>
            {
                HttpResponse resp = null;
                resp = connect(request, string.Empty, timeout, null);
                try
                {
                    onDone(resp);
                }
                catch (Exception e)
                {
                    if (resp != null)
                    {
                        log.Info("HttpConnector, exception in onDone, response headers:" + resp.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in onDone, exception:" + e.StackTrace);
                }
            }, (long)delay);
        }

        /// <summary>
        /// Passes key to connect, so a non-empty key selects the managed SHA-256 signature in
        /// signUri. The timeout is always 30 seconds, and the request URI is logged before the work
        /// is posted to thread2.
        /// </summary>
        public static void postExecuteForContentRecv(HttpRequest request, string key, Action<HttpResponse> onDone,
            Action<Exception> onException)
        {
            log.Info("HttpConnector, uri:" + LogUtil.Base64Log(request.Uri.ToString()) + ", requestMethod:" + request.Method);

            thread2.postAction(() =>
            {
                try
                {
                    HttpResponse resp = connect(request, key, 30, null);
                    // connect catches most failures itself and returns null. A failed request is
                    // therefore reported as onException(null), unless RespCallbackData was set, in
                    // which case onDone gets a 504 response.
                    if (resp == null)
                    {
                        onException(null);
                    }
                    else
                    {
                        onDone(resp);
                    }
                }
                catch (Exception e)
                {
                    // This catch mostly sees exceptions thrown by onDone, and those are also
                    // reported through onException. An exception from onException itself is only
                    // logged.
                    try
                    {
                        onException(e);
                    }
                    catch (Exception e2)
                    {
                        log.Warn("onException exception ", e2);
                    }
                }
            });
        }

        /// <summary>
        /// Rewrites 'phone=+' as 'phone=%2B' so the plus sign reaches the server literally instead
        /// of being decoded as a space. connect and signUri both apply it, so the signed path
        /// matches the URL that is actually sent.
        /// </summary>
        private static string replaceQueryPhoneURLCode(string QueryString)
        {
            return QueryString.Replace("phone=+", "phone=%2B");
        }

        /// <summary>
        /// Sends one HttpRequest synchronously and returns the buffered response. The steps run in
        /// order: sign the URI, build the request, set headers, write the body, then read the whole
        /// response into memory. A WebException with a protocol error returns the error body and
        /// status code. Other failures leave resp null, except that a 504 response is made when
        /// request.RespCallbackData is set.
        /// </summary>
        protected static HttpResponse connect(HttpRequest request, string key, int timeout, Action<long> onDataSendLen = null)
        {
            HttpResponse resp = null;
            HttpWebRequest oRequest = null;
            HttpWebResponse oResponse = null;
            Stream oWriteStream = null;
            Stream oReadStream = null;

            try
            {
                Uri uri = signUri(request.Uri, request.Data, key);

                string strUri = uri.ToString();
                strUri = replaceQueryPhoneURLCode(strUri);
                Uri TempUri = ResourceHelper.CreateUri(strUri);

                oRequest = createWebRequest(strUri, request.Bypassproxy);

                oRequest.Method = request.Method;
                // timeout is in seconds and HttpWebRequest.Timeout takes milliseconds, so 30
                // becomes 30000.
                oRequest.Timeout = timeout * 1000;
                oRequest.ContentLength = request.Data == null ? 0 : request.Data.Length;
                oRequest.Accept = "application/json";

                string contentType = string.Empty;
                // Content-Type cannot be added through WebHeaderCollection.Add on an
                // HttpWebRequest, so it is moved to oRequest.ContentType. Removing it changes the
                // caller's HttpRequest, so sending the same object again falls back to JSON.
                if(request.Headers.ContainsKey(HttpRequest.HEADER_CONTENT_TYPE))
                {
                    request.Headers.TryGetValue(HttpRequest.HEADER_CONTENT_TYPE, out contentType);
                    request.Headers.Remove(HttpRequest.HEADER_CONTENT_TYPE);
                }

                if (string.IsNullOrEmpty(contentType))
                {
                    contentType = HttpRequest.CONTENT_TYPE_JSON;
                }

                oRequest.ContentType = contentType;

                foreach (var kvp in request.Headers)
                {
                    oRequest.Headers.Add(kvp.Key, kvp.Value);
                }
                
                // Lets the framework decompress gzip bodies. The ContentEncoding check below wraps
                // the stream in a GZipStream only when the response still reports gzip.
                oRequest.AutomaticDecompression = DecompressionMethods.GZip;

                if (request.Data != null)
                {
                    oWriteStream = oRequest.GetRequestStream();
                    if (onDataSendLen == null)
                    {
                        oWriteStream.Write(request.Data, 0, request.Data.Length);

                    }
                    else
                    {
                        // With a progress callback, the body is written in 4096-byte chunks and
                        // buffering is turned off, so each Write goes to the connection as it is
                        // made and onDataSendLen follows the real upload. This relies on
                        // ContentLength having been set above.
                        oRequest.AllowWriteStreamBuffering = false;
                        long offset = 0;
                        long partLen = 4096;
                        do
                        {
                            // onDataSendLen gets each chunk's length, not a running total: a
                            // 10000-byte body reports 4096, 4096 and 1808. An empty array still
                            // runs the loop once and reports 0.
                            long length = request.Data.Length - offset > partLen ? partLen : request.Data.Length - offset;
                            oWriteStream.Write(request.Data, (int)offset, (int)length);
                            offset += length;

                            onDataSendLen(length);
                        } while (offset < request.Data.Length);
                    }
                }
                oResponse = (HttpWebResponse)oRequest.GetResponse();
                
                if (oResponse != null)
                {
                    // ContentEncoding is compared in lower case, so 'GZIP' and 'gzip' are both
                    // matched.
                    if (oResponse.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        oReadStream = new GZipStream(oResponse.GetResponseStream(), CompressionMode.Decompress);
                    }
                    else
                    {
                        oReadStream = oResponse.GetResponseStream();
                    }

                    // Headers are copied key by key. The whole body is read into memory before the
                    // streams are closed in finally.
                    resp = new HttpResponse();
                    resp.RespCallbackData = request.RespCallbackData;
                    string[] headers = oResponse.Headers.AllKeys;
                    foreach (string header in headers)
                    {
                        resp.headers.Add(header, oResponse.Headers.Get(header));
                    }

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        oReadStream.CopyTo(memoryStream);

                        resp.Code = (int)oResponse.StatusCode;
                        resp.Data = memoryStream.ToArray();
                    }
                }
            }
            catch (WebException e)
            {
                log.Error("connect, failed to invoke uri:" + LogUtil.Base64Log(request.Uri.ToString()));
                log.Error("connect, WebException=" + e.ToString());
                // Only a ProtocolError carries a server response. Its body is read as text and
                // stored as UTF-8 bytes, and its status code, such as 401 or 500, is kept. Other
                // statuses, such as a timeout, leave resp null.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    using (Stream st = e.Response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(st))
                        {
                            string body = sr.ReadToEnd();

                            resp = new HttpResponse();
                            resp.RespCallbackData = request.RespCallbackData;
                            resp.Data = Encoding.UTF8.GetBytes(body);
                        }
                    }

                    resp.Code = (int)((HttpWebResponse)e.Response).StatusCode;
                }
            }
            catch (Exception e)
            {
                // Any other exception, including one from signing or from creating the request, is
                // only logged, and resp stays null.
                log.Error(e.StackTrace);
            }
            finally
            {
                oRequest?.Abort();

                oWriteStream?.Close();
                oReadStream?.Close();
                oResponse?.Close();

                // Runs after both success and failure, so a caller that set RespCallbackData
                // always gets a response object, marked with code 504 when none was produced.
                if (request.RespCallbackData != null && resp == null)
                {
                    resp = new HttpResponse();
                    resp.RespCallbackData = request.RespCallbackData;
                    resp.Code = 504;
                }
            }

            return resp;
        }

        /// <summary>
        /// Returns uri with a sign parameter appended: '&amp;sign=' when the URI already has a
        /// query, otherwise '?sign='. The signature covers the path and query after the phone
        /// rewrite, plus at most the first 100 bytes of urlData. If the result cannot be parsed as
        /// a URI, the unsigned uri is returned.
        /// </summary>
        public static Uri signUri(Uri uri, byte[] urlData, string key)
        {
            StringBuilder signUri = new StringBuilder(uri.ToString());

            bool hasQuery = uri.Query != null && uri.Query.Length > 0;

            string encodedPath = uri.PathAndQuery;
            encodedPath = replaceQueryPhoneURLCode(encodedPath);

            byte[] hmac = null;
            // An empty key selects the native keyless signature. Any other key selects the managed
            // SHA-256 over path, key and data.
            if (key.Length == 0)
            {
                hmac = RestStringSign.sign(encodedPath, urlData);

            }
            else
            {
                hmac = RestStringSign.sign(encodedPath, urlData, key);
            }
            string sign = "sign=" + System.Convert.ToBase64String(hmac, 0, hmac.Length);
            if (hasQuery)
            {
                _ = signUri.Append("&");
            }
            else
            {
                _ = signUri.Append("?");
            }
            _ = signUri.Append(sign);

            try
            {
                return ResourceHelper.CreateUri(signUri.ToString());
            }
            catch (UriFormatException e)
            {
                log.Warn("sign url error.", e);
                return uri;
            }
        }

        /// <summary>
        /// Creates a request for url that uses the shared proxy unless bypassproxy is set. Every
        /// call also sets the process-wide ServicePointManager.SecurityProtocol to TLS 1.1 and 1.2,
        /// which affects all later connections in the process.
        /// </summary>
        public static HttpWebRequest createWebRequest(string url, bool bypassproxy = false)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            HttpWebRequest oReq = (HttpWebRequest)WebRequest.Create(url);
            // initial default proxy
            if (-1 != mProxyPort && mProxyHost.Length > 0 && !bypassproxy)
            {
                oReq.Proxy = new WebProxy(mProxyHost, mProxyPort);
            }
            else
            {
                // A null Proxy makes the request connect directly, so any system default proxy is
                // skipped as well.
                oReq.Proxy = null;
            }
            return oReq;
        }

        /// <summary>
        /// Like postExecuteOnSecondThread, but it hands the work to thread2 through sendAction with
        /// no delay. onDone exceptions are logged under this method's name.
        /// </summary>
        public static void sendExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> onDone, int timeout)
        {
            thread2.sendAction(() =>
            {
                HttpResponse resp = null;
                resp = connect(request, string.Empty, timeout, null);
                try
                {
                    onDone(resp);
                }
                catch (Exception e)
                {
                    if (resp != null)
                    {
                        log.Info("HttpConnector, exception in sendExecuteOnSecondThread, response headers:" + resp.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in sendExecuteOnSecondThread, exception:" + e.StackTrace);
                }
            });
        }
    }
}
