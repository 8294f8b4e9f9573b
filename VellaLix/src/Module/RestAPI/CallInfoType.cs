namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Which lookup a call URL info belongs to.
    /// </summary>
    public enum CallInfoType
    {
        NORMAL,
        INCOMING,
        PAIRQUERY,
        CallInfoType_H323,
        CallInfoType_Anonymous
    }
}
