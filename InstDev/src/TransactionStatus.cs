namespace InstDev
{
    /// <summary>
    /// 0 is open, and values from 1 upward are end states.
    /// </summary>
    public enum TransactionStatus
    {
        TS_OPEN = 0,
        TS_CLOSED = 1,
        TS_COMMITTED = 2,
        TS_ABORTED = 3,
        TS_ROLLBACKED = 4,
    }
}
