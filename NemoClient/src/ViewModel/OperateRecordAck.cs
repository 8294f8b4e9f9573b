namespace NemoClient.ViewModel
{
    /// <summary>
    /// The answer to a recording request: the call, and the operation done ("PAUSE_RECORD",
    /// "RESUME_RECORD").
    /// </summary>
    public class OperateRecordAck
    {
        public int callIndex { get; set; }

        public string operType { get; set; }
    }
}
