/*
 * Parsed by getMultiConfig and handed to onRestMultiConfig. It gathers UI customization, an
 * entrance list, enterprise settings, account status and EOPCustomizedConfig, and the nested
 * EntranceList only wraps a list of Entrance.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class MultiConfig
    {
        public class EntranceList
        {
            public List<Entrance> entrance { get; set; }
        }

        public string userId { get; set; }
        public UICustomizationConfigs uicustomization { get; set; }
        public EntranceList entranceList { get; set; }
        public EnterpriseConfig enterpriseConfig { get; set; }
        public AccountStatus accountStatus { get; set; }
        public EOPCustomizedConfig EOPCustomizedConfig { get; set; }
    }
}
