namespace game {
    /// <summary>
    /// 収支の種類
    /// </summary>
    public enum BalanceRecordType {
        Fare,
        Tenant,
        Facility,
        Construction,
        Research,
        Salary,
        Other,
    }
}
