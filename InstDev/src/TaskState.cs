namespace InstDev
{
    /// <summary>
    /// States in lifecycle order, from 1 to 3.
    /// </summary>
    public enum TaskState
    {
        TSK_STATE_OPEN = 1,
        TSK_STATE_WORKING = 2,
        TSK_STATE_CLOSE = 3,
    }
}
