namespace InstDev
{
    /// <summary>
    /// A select item is either a field (0) or an expression (0x0100).
    /// </summary>
    public enum QuerySLModels
    {
        QSL_FIELD = 0x0000,
        QSL_EXPR = 0x0100,
    }
}
