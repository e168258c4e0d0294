namespace InstDev
{
    /// <summary>
    /// Flag bits 16 and 17.
    /// </summary>
    public enum TaskFlags
    {
        FL_TSK_ACTIVE = 0x010000,
        FL_TSK_PUBLIC = 0x020000,
    }
}
