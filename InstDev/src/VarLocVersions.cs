namespace InstDev
{
    /// <summary>
    /// Version bits in the low byte.
    /// </summary>
    public enum VarLocVersions
    {
        VR_VAR_TRIG = 0x02,
        VR_VAR_BNF = 0x04,
        VR_VAR_GLOB = 0x08,
    }
}
