namespace InstDev
{
    /// <summary>
    /// Type-specific property codes.
    /// </summary>
    public enum TableProperties
    {
        PR_TBL_LOOKUP = 32,
        PR_TBL_SEQPAT = 33,
        PR_TBL_SCHEMA = 34,
    }
}
