namespace InstDev
{
    /// <summary>
    /// Bits start at 0x100000, leaving bits 16 to 19 clear.
    /// </summary>
    public enum PanelFlags
    {
        /// <summary>
        /// Each value is a single bit that can be OR-ed with the others.
        /// </summary>
        FL_PAN_QBEFORM = 0x100000,
        FL_PAN_SCROLLREC = 0x200000,
        FL_PAN_HASFORM = 0x400000,
        FL_PAN_HASLIST = 0x800000,
        FL_PAN_STARTFORM = 0x1000000,
        FL_PAN_CANUPDATE = 0x2000000,
        FL_PAN_CANDELETE = 0x4000000,
        FL_PAN_CANINSERT = 0x8000000,
        FL_PAN_CANSELECT = 0x10000000,
        FL_PAN_AUTOSAVE = 0x20000000,
    }
}
