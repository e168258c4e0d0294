namespace InstDev
{
    /// <summary>
    /// Values start at 1.
    /// </summary>
    public enum StretchMode
    {
        RPT_STRTC_AUTO = 1,
        RPT_STRTC_NONE = 2,
        RPT_STRTC_FILL = 3,
        RPT_STRTC_ENLARGE = 4,
        RPT_STRTC_CROP = 5,
    }
}
