namespace InstDev
{
    /// <summary>
    /// Values start at 1 and follow the order of the sections, from report header to report footer.
    /// </summary>
    public enum SectTypes
    {
        SECT_REPORTHEADER = 1,
        SECT_PAGEHEADER = 2,
        SECT_GROUPHEADER = 3,
        SECT_DETAIL = 4,
        SECT_GROUPFOOTER = 5,
        SECT_PAGEFOOTER = 6,
        SECT_REPORTFOOTER = 7,
    }
}
