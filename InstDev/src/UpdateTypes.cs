namespace InstDev
{
    /// <summary>
    /// Kinds of update, as passed in the UType argument of the transaction events.
    /// </summary>
    public enum UpdateTypes
    {
        UT_PROPERTY = 0,
        UT_FLAGS = 1,
        UT_NEWOBJ = 2,
        UT_DELOBJ = 3,
        UT_NEWPAR = 4,
        UT_MOVOBJ = 5,
        UT_TYPE = 6,
        UT_FINAL = 7,
        UT_ADDIMG = 8,
        UT_DELIMG = 9,
        UT_UPDIMG = 10,
        UT_DUMMY = 11,
    }
}
