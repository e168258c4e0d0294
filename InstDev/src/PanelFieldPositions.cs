namespace InstDev
{
    /// <summary>
    /// Index into the PR_PFL_POS property, giving X and Y for the list and then for the form.
    /// </summary>
    public enum PanelFieldPositions
    {
        PFLPOS_LXP = 0,
        PFLPOS_LYP = 1,
        PFLPOS_FXP = 2,
        PFLPOS_FYP = 3,
    }
}
