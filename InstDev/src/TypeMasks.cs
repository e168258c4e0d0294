namespace InstDev
{
    /// <summary>
    /// An object code keeps type in bits 16 to 31, model in bits 8 to 15 and version in bits 0 to
    /// 7. For 0x00230105, the type is 0x00230000, the model 0x0100 and the version 0x05.
    /// </summary>
    public enum TypeMasks
    {
        /// <summary>
        /// unchecked is needed because the high bit makes this mask a negative int.
        /// </summary>
        OT_TYPE_MASK = unchecked((int)0xffff0000),
        OT_MODEL_MASK = 0xff00,
        OT_TYMOD_MASK = unchecked((int)0xffffff00),
        OT_VERSION_MASK = 0xff,
        OT_NULL_MASK = 0,
        OT_ALL_MASK = -1,
        /// <summary>
        /// VR_STANDARD is a version value, not a mask.
        /// </summary>
        VR_STANDARD = 1,
    }
}
