namespace InstDev
{
    /// <summary>
    /// Flag bits 16 to 19.
    /// </summary>
    public enum TriggerFlags
    {
        FL_TRG_FER = 0x010000,
        FL_TRG_ONINS = 0x020000,
        FL_TRG_ONUPD = 0x040000,
        FL_TRG_ONDEL = 0x080000,
    }
}
