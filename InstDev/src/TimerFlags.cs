namespace InstDev
{
    /// <summary>
    /// Flag bits 16 and 17.
    /// </summary>
    public enum TimerFlags
    {
        FL_TIM_PERM = 0x010000,
        FL_TIM_ENABLED = 0x020000,
    }
}
