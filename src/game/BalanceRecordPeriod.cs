namespace game {
    /// <summary>
    /// 収支の集計期間
    /// </summary>
    public enum BalanceRecordPeriod {
        Daily,
        Monthly,
        Yearly,
    }
}
