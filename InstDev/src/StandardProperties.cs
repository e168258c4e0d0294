namespace InstDev
{
    /// <summary>
    /// Values are not in declaration order, and PR_SCALE and PR_NUMROW both equal 16.
    /// </summary>
    public enum StandardProperties
    {
        /// <summary>
        /// Codes 0 to 31 form the standard range, and type-specific properties start at 32 or 33.
        /// </summary>
        PR_ID = 0,
        PR_NAME = 1,
        PR_DESCRIPTION = 2,
        PR_CODE = 3,
        PR_DERIVED = 13,
        PR_LINKED = 14,
        PR_DOCLEVEL = 17,
        PR_BACKCOLOR = 5,
        PR_FORECOLOR = 6,
        PR_PX = 7,
        PR_PY = 8,
        PR_DATATYPE = 9,
        PR_MAXLENGTH = 10,
        PR_VALUE = 11,
        PR_GETAGGR = 12,
        PR_SCALE = 16,
        PR_VISATTR = 18,
        PR_OBJLIB = 20,
        PR_ELEMENT = 15,
        PR_NUMROW = 16,
        PR_VERSION = 21,
        PR_COVERAGE = 22,
        PR_UINAME = 23,
    }
}
