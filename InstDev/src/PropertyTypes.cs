namespace InstDev
{
    /// <summary>
    /// Small codes that name the value type a property holds. 0 means unspecified.
    /// </summary>
    public enum PropertyTypes
    {
        PR_TYPE_UNSPEC = 0,
        PR_TYPE_INT = 0x01,
        PR_TYPE_EINT = 0x02,
        PR_TYPE_BINT = 0x03,
        PR_TYPE_STRING = 0x04,
        PR_TYPE_GUID = 0x05,
        PR_TYPE_LIST = 0x06,
        PR_TYPE_OBJ = 0x07,
        PR_TYPE_ODT = 0x08,
        PR_TYPE_IMAGE = 0x09,
        PR_TYPE_FONT = 0x0a,
    }
}
