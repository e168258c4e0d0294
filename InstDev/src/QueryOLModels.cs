namespace InstDev
{
    /// <summary>
    /// Model codes for ordering (0) or grouping (0x0100).
    /// </summary>
    public enum QueryOLModels
    {
        QOL_ORDER = 0x0000,
        QOL_GROUP = 0x0100,
    }
}
