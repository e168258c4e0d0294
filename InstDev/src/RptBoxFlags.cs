namespace InstDev
{
    /// <summary>
    /// Bit 0x100000 is skipped, so the flags that follow are not contiguous.
    /// </summary>
    public enum RptBoxFlags
    {
        FL_RPTBOX_VISIBLE = 0x010000,
        FL_RPTBOX_TOPREVIEW = 0x020000,
        FL_RPTBOX_TOPRINT = 0x040000,
        FL_RPTBOX_KEEPTOGETHER = 0x080000,
        /// <summary>
        /// Each member is a single bit and can be OR-ed with the others.
        /// </summary>
        FL_RPTBOX_OMITZERO = 0x200000,
        FL_RPTBOX_OMITDUPL = 0x400000,
        FL_RPTBOX_CANDRAG = 0x800000,
        FL_RPTBOX_CANDROP = 0x1000000,
        FL_RPTBOX_CANTRANS = 0x2000000,
        FL_RPTBOX_CANSCROLL = 0x4000000,
    }
}
