/*
 * Turns an SDK network test result into display strings: bandwidth, loss rate, jitter, round-trip
 * time and out-of-order ratio, each with its unit appended. The parameterless constructor fills
 * fixed values without units. ToString joins all five for logging.
 */
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：网络带宽测试对象
    /// </summary>
    public class NetTestResult
    {
        public NetTestResult()
        {
            this.setBandwidth = "1500";
            this.lostRate = "22";
            this.jitter = "33";
            this.rtt = "44";
            this.missorder = "55";
        }

        public NetTestResult(DetectResultDetailManaged detectResult)
        {
            // Example: a setBandwidth of 1500000 is divided by 1000 and shown as "1500K".
            this.setBandwidth = (detectResult.setBandwidth / 1000).ToString() + "K";
            this.lostRate = detectResult.lostRate.ToString() + "%";
            this.jitter = detectResult.jitter.ToString() + "ms";
            this.rtt = detectResult.rtt.ToString() + "ms";
            
            // Skips the division when no packets were counted, to avoid dividing by zero.
            // Otherwise the ratio is per mille: 3 out-of-order packets in 1000 gives "3‰".
            if (detectResult.pktNum != 0)
                this.missorder = (detectResult.missorder * 1000 / detectResult.pktNum).ToString() + "‰";
            else
                this.missorder = ("0‰");
        }

        /// <summary>
        /// Not marked override, so it hides object.ToString. Only calls made through a
        /// NetTestResult reference reach it; string concatenation or an object reference uses the
        /// inherited version.
        /// </summary>
        public string ToString()
        {
            return "NetTestResult: , setBandwidth: " + setBandwidth + ", lostRate: " + lostRate
                + ", jitter: " + jitter + ", rtt: " + rtt + ", missorder: " + missorder;
        }

        /// <summary>
        /// 带宽
        /// </summary>
        public string setBandwidth { get; set; }
        /// <summary>
        /// 丢包率
        /// </summary>
        public string lostRate { get; set; }
        /// <summary>
        /// 抖动
        /// </summary>
        public string jitter { get; set; }
        /// <summary>
        /// 延迟
        /// </summary>
        public string rtt { get; set; }
        /// <summary>
        /// 漏序比
        /// </summary>
        public string missorder { get; set; }
    }
}
