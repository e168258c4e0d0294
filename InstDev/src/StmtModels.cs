namespace InstDev
{
    /// <summary>
    /// Statement models reuse the query model codes 0x0100 to 0x0600, so the two can be matched by
    /// value.
    /// </summary>
    public enum StmtModels
    {
        STMT_NULL = 0x0000,
        STMT_QRY_DELETE = 0x0100,
        STMT_QRY_UPDATE = 0x0200,
        STMT_QRY_INSVAL = 0x0300,
        STMT_QRY_INSSEL = 0x0400,
        STMT_QRY_SELVAR = 0x0500,
        STMT_QRY_SELECT = 0x0600,
        /// <summary>
        /// Values from 0x1000 upward are statements that are not queries.
        /// </summary>
        STMT_ASSOBJ = 0x1000,
        STMT_ASSVAR = 0x1100,
        STMT_SUBPROC = 0x1200,
    }
}
