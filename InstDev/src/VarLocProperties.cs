namespace InstDev
{
    /// <summary>
    /// Type-specific property codes.
    /// </summary>
    public enum VarLocProperties
    {
        PR_VAR_DOMAIN = 32,
        PR_VAR_CNTLIB = 33,
    }
}
