namespace InstDev
{
    /// <summary>
    /// A type-specific property code, above the standard range.
    /// </summary>
    public enum PanelGroupProperties
    {
        PR_PGR_HDRPOS = 32,
    }
}
