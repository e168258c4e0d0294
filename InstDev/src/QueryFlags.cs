namespace InstDev
{
    /// <summary>
    /// Single-bit flags. Bits 0x040000 and 0x080000 are not used.
    /// </summary>
    public enum QueryFlags
    {
        FL_QRY_DISTINCT = 0x010000,
        FL_QRY_UNIONALL = 0x020000,
        FL_QRY_DONTEXE = 0x100000,
    }
}
