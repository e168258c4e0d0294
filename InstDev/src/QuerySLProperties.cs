namespace InstDev
{
    /// <summary>
    /// This value is 0x010000, not a small code like the other property enums.
    /// </summary>
    public enum QuerySLProperties
    {
        PR_QSL_DOMAIN = 0x010000,
    }
}
