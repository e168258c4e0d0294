namespace InstDev
{
    /// <summary>
    /// FL_VAR_STATIC is bit 29, set apart from the bits 16 to 20 used by the other flags.
    /// </summary>
    public enum VarLocFlags
    {
        FL_VAR_ISOPT = 0x010000,
        FL_VAR_ISOUT = 0x020000,
        FL_VAR_DONTLINK = 0x040000,
        FL_VAR_CREATENEW = 0x080000,
        FL_VAR_PUBLIC = 0x100000,
        FL_VAR_STATIC = 0x20000000,
    }
}
