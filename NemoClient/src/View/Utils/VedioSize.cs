using System.Windows;

namespace NemoClient.View.Utils
{
    public enum VedioSize
    {
        /// <summary>
        /// Listed from largest to smallest; only P1080 has an explicit value, the rest follow 1 to
        /// 3.
        /// </summary>
        P1080 = 0, //1080P
        P720,//720P
        P360,//360P 
        P180,//180P
    }
}
