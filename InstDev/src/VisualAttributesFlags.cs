namespace InstDev
{
    /// <summary>
    /// Bit 0x100000 is skipped.
    /// </summary>
    public enum VisualAttributesFlags
    {
        /// <summary>
        /// Each member is a single bit and can be combined with the others.
        /// </summary>
        FL_VIS_PASSWORD = 0x010000,
        FL_VIS_SHOWVALUE = 0x020000,
        FL_VIS_SHOWDESCR = 0x040000,
        FL_VIS_SHOWIMAGE = 0x080000,
        FL_VIS_HYPERLINK = 0x200000,
        FL_VIS_EMBEDFONT = 0x400000,
        FL_VIS_UNICODE = 0x800000,
    }
}
