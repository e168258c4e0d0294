namespace InstDev
{
    /// <summary>
    /// Single bits from 16 to 26 that can be combined.
    /// </summary>
    public enum SectFlags
    {
        FL_SECT_VISIBLE = 0x010000,
        FL_SECT_NEWPGAFTER = 0x020000,
        FL_SECT_NEWPGBEFORE = 0x040000,
        FL_SECT_KEEPTOGETHER = 0x080000,
        FL_SECT_KEEPNEXT = 0x100000,
        FL_SECT_HIDEEMPTY = 0x200000,
        FL_SECT_VERTICAL = 0x400000,
        FL_SECT_SHOWCHILD = 0x800000,
        FL_SECT_OVERLAY = 0x1000000,
        FL_SECT_SHOWNEWPAGE = 0x2000000,
        FL_SECT_SHOWBOTTOMBOX = 0x4000000,
    }
}
