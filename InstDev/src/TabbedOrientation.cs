namespace InstDev
{
    /// <summary>
    /// Values 1 to 4 go clockwise from top.
    /// </summary>
    public enum TabbedOrientation
    {
        TABOR_TOP = 1,
        TABOR_LEFT = 2,
        TABOR_BOTTOM = 3,
        TABOR_RIGHT = 4,
    }
}
