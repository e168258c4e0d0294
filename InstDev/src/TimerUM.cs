namespace InstDev
{
    /// <summary>
    /// Units from smallest to largest, starting at 1.
    /// </summary>
    public enum TimerUM
    {
        TIMUM_MSEC = 1,
        TIMUM_SEC = 2,
        TIMUM_MIN = 3,
        TIMUM_HOUR = 4,
        TIMUM_DAY = 5,
    }
}
