// resCom_ のスプライトID
public static class Res
{
    /// <summary>
    /// Consecutive ids 60 to 72 used as indices into resCom_'s sprite table, so each value must
    /// match that table's order.
    /// </summary>
    public const int SEB_BONUS = 60;
    public const int SEB_BUILDING_RANK = 61;
    public const int SEB_BUTTON_ARROW_F = 62;
    public const int SEB_CL_GENERATION = 63;
    public const int SEB_CL_RECRUIT = 64;
    public const int SEB_CL_SEASON = 65;
    public const int SEB_COST_SMALL = 66;
    public const int SEB_CROSS = 67;
    public const int SEB_GALLERY_ITEM_RANK = 68;
    public const int SEB_GEN_MALE = 69;
    public const int SEB_NEW_MARK = 70;
    public const int SEB_RESIDENT = 71;
    public const int SEB_VS_SEARCH = 72;
}
