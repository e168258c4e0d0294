namespace InstDev
{
    /// <summary>
    /// Model codes in the 0xFF00 byte.
    /// </summary>
    public enum TableModels
    {
        TBL_TABLE = 0,
        TBL_VIEW = 0x0100,
    }
}
