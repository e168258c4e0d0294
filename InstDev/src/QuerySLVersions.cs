namespace InstDev
{
    /// <summary>
    /// Version bits in the low byte, which OT_VERSION_MASK selects.
    /// </summary>
    public enum QuerySLVersions
    {
        VR_QSL_VIEW = 0x02,
    }
}
