namespace InstDev
{
    /// <summary>
    /// PR_TIM_INTERUM holds a TimerUM value that gives the unit of PR_TIM_INTER.
    /// </summary>
    public enum TimerProperties
    {
        PR_TIM_INTER = 32,
        PR_TIM_INTERUM = 33,
        PR_TIM_NTICK = 34,
    }
}
