namespace InstDev
{
    /// <summary>
    /// Version bits in the low byte, one bit for each version.
    /// </summary>
    public enum QueryVersions
    {
        VR_QRY_MASTER = 0x02,
        VR_QRY_LOOKUP = 0x04,
        VR_QRY_VALSRC = 0x08,
    }
}
