namespace game {
    /// <summary>
    /// 収支の種類 (収支一覧の表に入る 5 行. 研究員の給料は研究)
    /// </summary>
    public enum BalanceRecordType {
        Fare,
        Tenant,
        Facility,
        Construction,
        Research,
    }
}
