/*
 * Computes 32-byte SHA-256 signatures for request URLs, either in managed code with a key or
 * through a native function without one. Both forms sign the UTF-8 path plus at most the first 100
 * bytes of the request data, so a longer body is signed only on its prefix.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Utils.Common
{
    internal class RestStringSign
    {
        [DllImport("WinXYSDK.dll", EntryPoint = "getSHA256Signature", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetSHA256Signature(byte[] uri, int uriLen, byte[] data, int dataLen, [Out] byte[] sig);
        
        /// <summary>
        /// Hashes the path bytes, then the key bytes, then up to 100 data bytes, in that order;
        /// changing the order changes the signature. A null dataBytes leaves the data out, and any
        /// exception makes the method return null.
        /// </summary>
        public static byte[] sign(string urlPath, byte[] dataBytes, string key)
        {
            byte[] urlData = Encoding.UTF8.GetBytes(urlPath);
            byte[] keyData = Encoding.UTF8.GetBytes(key);
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    //formatted path
                    ms.Write(urlData, 0, urlData.Length);
                    //app key
                    ms.Write(keyData, 0, keyData.Length);
                    if (dataBytes != null)
                    {
                        int len = Math.Min(dataBytes.Length, 100);
                        ms.Write(dataBytes, 0, len);
                    }
                    ms.Position = 0;
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        return sha256.ComputeHash(ms);
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
        
        /// <summary>
        /// The native function writes into sig, which is sized 32 bytes for a SHA-256 digest. A
        /// null dataBytes is passed with length 0.
        /// </summary>
        public static byte[] sign(string urlPath, byte[] dataBytes)
        {
            byte[] urlData = Encoding.UTF8.GetBytes(urlPath);
            byte[] sig = new byte[32];
            int dataLen = Math.Min(100, dataBytes == null ? 0 : dataBytes.Length);
            GetSHA256Signature(urlData, urlData.Length, dataBytes, dataLen, sig);

            return sig;
        }
    }
}
