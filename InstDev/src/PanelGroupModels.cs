namespace InstDev
{
    /// <summary>
    /// Values are model codes in the 0xFF00 byte.
    /// </summary>
    public enum PanelGroupModels
    {
        GRP_GROUP = 0,
        GRP_PAGE = 0x0100,
    }
}
