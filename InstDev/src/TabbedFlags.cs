namespace InstDev
{
    /// <summary>
    /// Single flag bit.
    /// </summary>
    public enum TabbedFlags
    {
        FL_TAB_HIDDEN = 0x100000,
    }
}
