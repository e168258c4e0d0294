namespace InstDev
{
    /// <summary>
    /// FL_INGRAPH, FL_ISDESCR, FL_COMMOUT and FL_FRHIDDEN all share the value 0x40, so testing for
    /// any one of them also matches the others.
    /// </summary>
    public enum StandardFlags
    {
        /// <summary>
        /// Low flag bits, below the type-specific flags that start at bit 16.
        /// </summary>
        FL_AUTOCODE = 0x01,
        FL_HIDDEN = 0x04,
        FL_MODIFIED = 0x08,
        FL_IMPORTED = 0x10,
        FL_USED = 0x20,
        FL_INGRAPH = 0x40,
        FL_ISDESCR = 0x40,
        FL_ISNULL = 0x80,
        FL_COMMENTED = 0x0100,
        FL_FILTOUT = 0x0200,
        FL_COMMOUT = 0x40,
        FL_FRHIDDEN = 0x40,
    }
}
