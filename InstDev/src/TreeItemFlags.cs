namespace InstDev
{
    /// <summary>
    /// Single flag bit.
    /// </summary>
    public enum TreeItemFlags
    {
        FL_TRI_TOOLTIP = 0x100000,
    }
}
