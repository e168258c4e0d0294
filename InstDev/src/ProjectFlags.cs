namespace InstDev
{
    /// <summary>
    /// Flag at bit 16, above the standard flags.
    /// </summary>
    public enum ProjectFlags
    {
        FL_PRJ_POSTFIX = 0x010000,
    }
}
