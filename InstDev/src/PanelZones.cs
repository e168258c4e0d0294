namespace InstDev
{
    /// <summary>
    /// Selects the form zone (0) or the list zone (1) of a panel.
    /// </summary>
    public enum PanelZones
    {
        PZ_FORM = 0,
        PZ_LIST = 1,
    }
}
