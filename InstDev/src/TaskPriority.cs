namespace InstDev
{
    /// <summary>
    /// A lower number means a more urgent task.
    /// </summary>
    public enum TaskPriority
    {
        TSK_PRIO_BLOCKING = 1,
        TSK_PRIO_URGENT = 2,
        TSK_PRIO_NORMAL = 3,
        TSK_PRIO_LOW = 4,
    }
}
