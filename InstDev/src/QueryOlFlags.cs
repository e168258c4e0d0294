namespace InstDev
{
    /// <summary>
    /// Single flag bit that marks a descending order item.
    /// </summary>
    public enum QueryOlFlags
    {
        FL_QOL_DESC = 0x010000,
    }
}
