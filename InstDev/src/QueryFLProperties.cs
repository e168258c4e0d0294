namespace InstDev
{
    /// <summary>
    /// Type-specific property codes starting at 32.
    /// </summary>
    public enum QueryFLProperties
    {
        PR_QFL_JOINFK = 32,
        PR_QFL_ALIAS = 33,
    }
}
