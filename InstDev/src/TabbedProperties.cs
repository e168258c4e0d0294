namespace InstDev
{
    /// <summary>
    /// Property code for the tab orientation value.
    /// </summary>
    public enum TabbedProperties
    {
        PR_TAB_ORIENT = 37,
    }
}
