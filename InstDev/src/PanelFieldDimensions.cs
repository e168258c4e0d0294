namespace InstDev
{
    /// <summary>
    /// Index into the PR_PFL_DIM property, with three values for the list layout and three for the
    /// form layout.
    /// </summary>
    public enum PanelFieldDimensions
    {
        PFLDIM_LWIDTH = 0,
        PFLDIM_LHEIGHT = 1,
        PFLDIM_LHEADER = 2,
        PFLDIM_FWIDTH = 3,
        PFLDIM_FHEIGHT = 4,
        PFLDIM_FHEADER = 5,
    }
}
