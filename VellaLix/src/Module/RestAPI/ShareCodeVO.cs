/*
 * A content string with the DateTime it was stored and two integer counts, leftTime and
 * storeDuration.
 */
using System;

namespace VellaLix.Module.RestAPI
{
    public class ShareCodeVO
    {
        public string content { get; set; }
        public int leftTime { get; set; }
        public DateTime storedTime { get; set; }
        public int storeDuration { get; set; }
    }
}
