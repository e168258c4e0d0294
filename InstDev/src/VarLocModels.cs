namespace InstDev
{
    /// <summary>
    /// Model codes in the 0xFF00 byte.
    /// </summary>
    public enum VarLocModels
    {
        VAR_VAR = 0x0000,
        VAR_PARAM = 0x0100,
        VAR_BNFLD = 0x0200,
        VAR_GLOBAL = 0x0300,
    }
}
