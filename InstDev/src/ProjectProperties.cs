namespace InstDev
{
    /// <summary>
    /// Codes begin at 33, and 36 is not used.
    /// </summary>
    public enum ProjectProperties
    {
        PR_PRJ_MINMOD = 33,
        PR_PRJ_UNDLEV = 34,
        PR_PRJ_IMINMOD = 35,
        PR_PRJ_HELPMASK = 37,
        PR_PRJ_REVNUM = 38,
    }
}
