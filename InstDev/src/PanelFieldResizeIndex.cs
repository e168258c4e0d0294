namespace InstDev
{
    /// <summary>
    /// Selects which layout, list or form, a resize mode applies to.
    /// </summary>
    public enum PanelFieldResizeIndex
    {
        PFLRSZ_LIST = 0,
        PFLRSZ_FORM = 1,
    }
}
