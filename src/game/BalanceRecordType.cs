namespace game {
    /// <summary>
    /// 収支の種類
    /// </summary>
    public enum BalanceRecordType {
        Fare,
        Tenant,
        Construction,
        Salary,
    }
}
