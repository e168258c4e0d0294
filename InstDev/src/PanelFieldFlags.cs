namespace InstDev
{
    /// <summary>
    /// Flags start at bit 16, above the low bits that StandardFlags uses, so the two sets can be
    /// combined.
    /// </summary>
    public enum PanelFieldFlags
    {
        /// <summary>
        /// Each member is a single bit and can be OR-ed with the others.
        /// </summary>
        FL_PFL_VISIBLE = 0x010000,
        FL_PFL_ENABLED = 0x020000,
        FL_PFL_VERTICAL = 0x040000,
        FL_PFL_INFORM = 0x080000,
        FL_PFL_INLIST = 0x100000,
        FL_PFL_FINTVERT = 0x200000,
        FL_PFL_LINTVERT = 0x400000,
        FL_PFL_NOFINT = 0x800000,
        FL_PFL_NOLINT = 0x1000000,
        FL_PFL_LISTLIST = 0x2000000,
        FL_PFL_AUTOLOOKUP = 0x4000000,
        FL_PFL_NOACTD = 0x8000000,
        FL_PFL_ACTIVE = 0x10000000,
    }
}
