namespace InstDev
{
    /// <summary>
    /// Model values sit in the 0xFF00 byte that OT_MODEL_MASK selects.
    /// </summary>
    public enum PanelFieldModels
    {
        PFL_NORMAL = 0,
        PFL_STATIC = 0x0100,
    }
}
