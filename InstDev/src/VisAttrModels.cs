namespace InstDev
{
    /// <summary>
    /// Value 0x0500 is not used, so models cannot be treated as a dense range.
    /// </summary>
    public enum VisAttrModels
    {
        VIS_CUSTOM = 0x0000,
        VIS_DEFAULT = 0x0100,
        VIS_PK = 0x0200,
        VIS_FK = 0x0300,
        VIS_NORMAL = 0x0400,
        VIS_LOOKUP = 0x0600,
        VIS_STATIC = 0x0700,
        VIS_REPORT = 0x0800,
    }
}
