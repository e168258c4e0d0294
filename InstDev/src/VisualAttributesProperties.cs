namespace InstDev
{
    /// <summary>
    /// Code 33 is not used, so the values run from 32 and then 34 to 46.
    /// </summary>
    public enum VisualAttributesProperties
    {
        PR_VIS_COLORS = 32,
        PR_VIS_BORDER = 34,
        PR_VIS_OFFSET = 35,
        PR_VIS_MASK = 36,
        PR_VIS_CONTROL = 37,
        PR_VIS_ALIGN = 38,
        /// <summary>
        /// The CBOR properties come as a group of four: colour, width, type and padding.
        /// </summary>
        PR_VIS_CBORCOL = 39,
        PR_VIS_CBORWID = 40,
        PR_VIS_CBORTYP = 41,
        PR_VIS_CBORPAD = 42,
        PR_VIS_GRADDIR = 43,
        PR_VIS_GRADCOL = 44,
        PR_VIS_OPACITY = 45,
        PR_VIS_FONTCAR = 46,
    }
}
