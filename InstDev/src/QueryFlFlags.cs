namespace InstDev
{
    /// <summary>
    /// Each member is a single bit starting at 16, so the flags can be combined.
    /// </summary>
    public enum QueryFlFlags
    {
        FL_QFL_OUTER = 0x010000,
        FL_QFL_MASTER = 0x020000,
        FL_QFL_MAJOIN = 0x040000,
        FL_QFL_EXTNAME = 0x080000,
        FL_QFL_AUTALI = 0x100000,
        FL_QFL_FORUPD = 0x200000,
        FL_QFL_AUTOADD = 0x400000,
    }
}
