namespace InstDev
{
    /// <summary>
    /// Values are model codes in the 0xFF00 byte.
    /// </summary>
    public enum ProcModels
    {
        PROC_PROC = 0,
        PROC_TRIGGER = 0x0100,
        PROC_TEST = 0x0200,
    }
}
