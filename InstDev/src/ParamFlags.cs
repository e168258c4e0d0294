namespace InstDev
{
    /// <summary>
    /// Bits start at 0x10000, above the standard flags.
    /// </summary>
    public enum ParamFlags
    {
        FL_PAR_ISOPT = 0x10000,
        FL_PAR_ISLINK = 0x20000,
        FL_PAR_ISOUT = 0x40000,
        FL_PAR_SUBQRY = 0x80000,
        FL_PAR_ENUM = 0x100000,
    }
}
