namespace InstDev
{
    /// <summary>
    /// Values live in the model byte, for example 0x2100 &amp; OT_MODEL_MASK = 0x2100, so the model
    /// is read from the 0xFF00 bits.
    /// </summary>
    public enum QueryModels
    {
        QRY_VIEW = 0x0000,
        QRY_DELETE = 0x0100,
        QRY_UPDATE = 0x0200,
        QRY_INSVAL = 0x0300,
        QRY_INSSEL = 0x0400,
        QRY_SELVAR = 0x0500,
        QRY_SELECT = 0x0600,
        /// <summary>
        /// Values of 0x1000 and above set bit 12 in the model byte.
        /// </summary>
        QRY_CURSOR = 0x1000,
        QRY_SUBQRY = 0x2000,
        QRY_UNION = 0x2100,
    }
}
