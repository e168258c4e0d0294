namespace InstDev
{
    /// <summary>
    /// Single flag bits starting at 16.
    /// </summary>
    public enum ReportFlags
    {
        FL_REPORT_HIDEIFEMPTY = 0x010000,
        FL_REPORT_VISIBLE = 0x020000,
    }
}
