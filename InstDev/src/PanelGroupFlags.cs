namespace InstDev
{
    /// <summary>
    /// Bits begin at 16, the same layout as the panel field flags.
    /// </summary>
    public enum PanelGroupFlags
    {
        FL_GRP_VISIBLE = 0x010000,
        FL_GRP_ENABLED = 0x020000,
        FL_GRP_VERTICAL = 0x040000,
        FL_GRP_KEEPTOGH = 0x080000,
    }
}
