namespace InstDev
{
    /// <summary>
    /// Property codes start at 33, above the standard property range.
    /// </summary>
    public enum PanelFieldProperties
    {
        PR_PFL_DIM = 33,
        PR_PFL_POS = 34,
        PR_PFL_HRSZ = 35,
        PR_PFL_VRSZ = 36,
        PR_PFL_TABOR = 37,
    }
}
