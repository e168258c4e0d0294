namespace InstDev
{
    /// <summary>
    /// Values start at 1, so 0 is not a valid mode.
    /// </summary>
    public enum PanelFieldResizeMode
    {
        PFLRSZ_NONE = 1,
        PFLRSZ_MOVE = 2,
        PFLRSZ_STRETCH = 3,
    }
}
