namespace InstDev
{
    /// <summary>
    /// Single flag bit.
    /// </summary>
    public enum TreeFlags
    {
        FL_TRE_ACTIVE = 0x100000,
    }
}
