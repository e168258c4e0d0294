namespace InstDev
{
    /// <summary>
    /// Type-specific property codes from 32 to 35.
    /// </summary>
    public enum SectProperties
    {
        PR_SECT_NUMCOL = 32,
        PR_SECT_COLSPACE = 33,
        PR_SECT_TYPE = 34,
        PR_SECT_HEIGHT = 35,
    }
}
