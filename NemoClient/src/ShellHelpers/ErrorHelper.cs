using System;

namespace NemoClient.ShellHelpers
{
    internal static class ErrorHelper
    {
        /// <summary>
        /// Throws when a COM call returned a failure HRESULT.
        /// </summary>
        public static void VerifySucceeded(uint hresult)
        {
            if (hresult > 1)
            {
                throw new Exception("Failed with HRESULT: " + hresult.ToString("X"));
            }
        }
    }
}
