namespace InstDev
{
    /// <summary>
    /// FL_PROC_NOERRHND is bit 31 and makes the int negative, so test it with a mask, not with a
    /// greater-than comparison.
    /// </summary>
    public enum ProcFlags
    {
        FL_PROC_EXPOSED = 0x100000,
        FL_PROC_CLIENT = 0x200000,
        FL_TEST_CHECKALL = 0x400000,
        FL_TEST_DOWNALL = 0x800000,
        FL_TEST_UPLOALL = 0x1000000,
        FL_TEST_COMPARE = 0x2000000,
        FL_TEST_PROFIL = 0x4000000,
        FL_PROC_FUNCTION = 0x8000000,
        FL_PROC_AUTOOPEN = 0x10000000,
        FL_PROC_STATIC = 0x20000000,
        FL_PROC_EXCLDTT = 0x40000000,
        /// <summary>
        /// unchecked is needed because 0x80000000 does not fit in a positive int.
        /// </summary>
        FL_PROC_NOERRHND = unchecked((int)0x80000000),
    }
}
