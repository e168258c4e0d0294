namespace InstDev
{
    /// <summary>
    /// Values start at 1, where 1 means no transformation.
    /// </summary>
    public enum TransfTypes
    {
        TRANSF_NONE = 1,
        TRANSF_TRIM = 2,
        TRANSF_SUBSTR = 3,
        TRANSF_ITOD = 4,
        TRANSF_CTOD = 5,
        TRANSF_C2TOI = 6,
    }
}
