namespace InstDev
{
    /// <summary>
    /// Single bits in clause order, so any mix of SQL clauses can be OR-ed together.
    /// </summary>
    public enum QuerySqlFlags
    {
        SQL_SELECT = 0x01,
        SQL_FROM = 0x02,
        SQL_WHERE = 0x04,
        SQL_GROUPBY = 0x08,
        SQL_HAVING = 0x10,
        SQL_ORDERBY = 0x20,
    }
}
