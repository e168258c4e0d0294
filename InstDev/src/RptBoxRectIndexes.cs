namespace InstDev
{
    /// <summary>
    /// Index into PR_RPTBOX_RECT, in the order X, Y, width, height.
    /// </summary>
    public enum RptBoxRectIndexes
    {
        RPTBOX_RECTI_X = 0,
        RPTBOX_RECTI_Y = 1,
        RPTBOX_RECTI_WIDTH = 2,
        RPTBOX_RECTI_HEIGHT = 3,
    }
}
