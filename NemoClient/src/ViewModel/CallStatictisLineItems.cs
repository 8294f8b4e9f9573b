/*
 * Holds one row of call statistics as six text cells. The constructor sets each cell to an empty
 * string, so a new row shows blanks rather than nulls.
 */
using System;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：通话统计的一行数据
    /// </summary>
    public class CallStatictisLineItems
    {
        public String mItem1 { get; set; }
        public String mItem2 { get; set; }
        public String mItem3 { get; set; }
        public String mItem4 { get; set; }
        public String mItem5 { get; set; }
        public String mItem6 { get; set; }

        public CallStatictisLineItems()
        {
            this.mItem1 = String.Empty;
            this.mItem2 = String.Empty;
            this.mItem3 = String.Empty;
            this.mItem4 = String.Empty;
            this.mItem5 = String.Empty;
            this.mItem6 = String.Empty;
        }
    }
}
