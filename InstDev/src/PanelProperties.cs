namespace InstDev
{
    /// <summary>
    /// PR_PAN_VRSZ and PR_PAN_INITST share the value 39, so a switch on this enum cannot have case
    /// labels for both.
    /// </summary>
    public enum PanelProperties
    {
        PR_PAN_LIST = 37,
        PR_PAN_HRSZ = 38,
        PR_PAN_VRSZ = 39,
        PR_PAN_INITST = 39,
        PR_PAN_BOOK = 41,
        PR_PAN_MASTER = 42,
    }
}
