namespace InstDev
{
    /// <summary>
    /// Fields repeat by phase: id, name and date for opening, work and closing. The work phase also
    /// carries a note and times.
    /// </summary>
    public enum TaskProperties
    {
        PR_TSK_PRIORITY = 32,
        PR_TSK_STATE = 33,
        PR_TSK_IDOPEN = 34,
        PR_TSK_NAMEOPEN = 35,
        PR_TSK_DTOPEN = 36,
        PR_TSK_IDWORK = 37,
        PR_TSK_NAMEWORK = 38,
        PR_TSK_DTWORK = 39,
        PR_TSK_NOTEWORK = 40,
        PR_TSK_TIMEWORK = 41,
        PR_TSK_STIMEWORK = 42,
        PR_TSK_IDCLOSE = 43,
        PR_TSK_NAMECLOSE = 44,
        PR_TSK_DTCLOSE = 45,
        PR_TSK_NOTECLOSE = 46,
    }
}
