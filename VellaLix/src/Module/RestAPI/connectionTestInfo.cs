using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
    public class connectionTestInfo
    {
        public class testInfo
        {
            /// <summary>The body a reachable address answers with.</summary>
            public string result { get; set; }
        }

        public class accessoriesInfo
        {
            /// <summary>Tries left for this address in the running test.</summary>
            public int retry_count { get; set; }
        }

        public string addr { get; set; }
        public testInfo test { get; set; }
        /// <summary>JSON text of accessoriesInfo, as the server config gives it.</summary>
        public string accessories { get; set; }
        /// <summary>accessories parsed when a test starts; null once the address is reported.</summary>
        [JsonIgnore]
        public accessoriesInfo accessoriesParse { get; set; }
    }
}
