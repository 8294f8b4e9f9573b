/*
 * A user name and password, with a start time and the login response kept as text.
 */
using System;

namespace VellaLix.Service.Types
{
    public class DBUserLoginAutoInfo
    {
        public string userName { get; set; }
        public string password { get; set; }
        public DateTime startTime { get; set; }
        public string loginResponseInfo { get; set; }
    }
}
