namespace InstDev
{
    /// <summary>
    /// Code 37 is not used.
    /// </summary>
    public enum RptBoxProperties
    {
        PR_RPTBOX_RECT = 32,
        PR_RPTBOX_HRSZ = 33,
        PR_RPTBOX_VRSZ = 34,
        PR_RPTBOX_NEXTBOX = 35,
        PR_RPTBOX_INTERLINE = 36,
        PR_RPTBOX_STRETCH = 38,
    }
}
