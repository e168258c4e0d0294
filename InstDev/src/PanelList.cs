namespace InstDev
{
    /// <summary>
    /// Index into the PR_PAN_LIST property, giving position, size and header height.
    /// </summary>
    public enum PanelList
    {
        PANLIST_XP = 0,
        PANLIST_YP = 1,
        PANLIST_WIDTH = 2,
        PANLIST_HEIGHT = 3,
        PANLIST_HEADER = 4,
    }
}
