namespace InstDev
{
    /// <summary>
    /// Permission bits that can be combined, for example ENABLED|SELECT = 0x210000.
    /// </summary>
    public enum RolItemFlags
    {
        FL_ROI_ENABLED = 0x010000,
        FL_ROI_VISIBLE = 0x020000,
        FL_ROI_UPDATE = 0x040000,
        FL_ROI_DELETE = 0x080000,
        FL_ROI_INSERT = 0x100000,
        FL_ROI_SELECT = 0x200000,
    }
}
