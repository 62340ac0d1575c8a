namespace SyneTec
{
    /// <summary>
    /// OPC-Qualität eines Werts (OPC DA)
    /// </summary>
    public enum OPCQuality
    {
        OPC_QUALITY_GOOD = 0xC0
    }
}
