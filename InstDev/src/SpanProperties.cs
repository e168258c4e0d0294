namespace InstDev
{
    /// <summary>
    /// Code 33 is not used.
    /// </summary>
    public enum SpanProperties
    {
        PR_SPAN_DOMAIN = 32,
        PR_SPAN_STRETCH = 34,
    }
}
