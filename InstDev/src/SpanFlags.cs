namespace InstDev
{
    /// <summary>
    /// Bits 28 to 30 are used, leaving bit 31 clear.
    /// </summary>
    public enum SpanFlags
    {
        FL_RPTSPAN_VISIBLE = 0x10000000,
        FL_RPTSPAN_ENABLED = 0x20000000,
        FL_RPTSPAN_ACTIVE = 0x40000000,
    }
}
