/*
 * Encrypts and decrypts password strings through two native functions and wraps the ciphertext in
 * Base64 so it can be stored as text. protect turns UTF-8 plaintext into Base64 and unprotect
 * reverses it. Both take the native call's return value as the number of output bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VellaLix.Utils.Common
{
    public class PasswordProtection
    {
        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int protectPassword(byte[] plain, int len, byte[] output);

        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unprotectPassword(byte[] encrypted, int len, byte[] output);

        /// <summary>
        /// The output buffer is twice the input size, so a 6-byte password gets 12 bytes, and only
        /// the first len bytes are encoded. Null or empty input returns an empty string without
        /// calling native code.
        /// </summary>
        public static string protect(string password)
        {
            if (string.IsNullOrEmpty(password)) return string.Empty;
            byte[] input = Encoding.UTF8.GetBytes(password);
            int output_len = 2 * input.Length;
            byte[] output = new byte[output_len];

            int len = protectPassword(input, input.Length, output);

            return Convert.ToBase64String(output, 0, len);
        }

        /// <summary>
        /// There is no empty-input check here: invalid Base64 makes Convert.FromBase64String throw
        /// FormatException.
        /// </summary>
        public static string unprotect(string encrypted)
        {
            byte[] input = Convert.FromBase64String(encrypted);
            int output_len = 2 * input.Length;
            byte[] output = new byte[output_len];

            int len = unprotectPassword(input, input.Length, output);

            return Encoding.UTF8.GetString(output, 0, len);
        }
    }
}
