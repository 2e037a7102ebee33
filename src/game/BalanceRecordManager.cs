/*
 * Keeps running income and expense totals per period and type in one shared instance, plus a
 * twelve-slot table of recorded net profits. Callers add amounts into a period, read them back or
 * sum them; ComputeTotal subtracts the expense sum from the income sum, and RecordProfit stores
 * the Monthly total into a month slot. Serialize writes the record count, each record, then the
 * profit array; Deserialize reads them in that same order and replaces both fields.
 */
using bririlin.unity.util;
using java.io;
using System;
using System.Collections.Generic;

namespace game
{
	public class BalanceRecordManager
	{
		static BalanceRecordManager instance_ = new BalanceRecordManager();
		
		Dictionary<BalanceRecordPeriod, BalanceRecord> balanceRecords_;
		int[] profits_;

		/// <summary>
		/// Private, so the static field above holds the one instance, built once with fresh
		/// records.
		/// </summary>
		BalanceRecordManager()
		{
			Init();
		}

		public static BalanceRecordManager GetInstance(){
			return instance_;
		}
		
		/// <summary>
		/// Also usable to wipe all state: every period gets a new empty record and every profit
		/// slot returns to zero.
		/// </summary>
		public void Init(){
			balanceRecords_ = new Dictionary<BalanceRecordPeriod, BalanceRecord>();
			
			var periods = Enum.GetValues(typeof(BalanceRecordPeriod));
			foreach(BalanceRecordPeriod period in periods){
				balanceRecords_.Add(period, new BalanceRecord());
			}
			
			profits_ = new int[12];
		}

		#region 収入
		public void AddIncome(BalanceRecordPeriod period, BalanceRecordType type, long income){
			balanceRecords_[period].incomes_[type] += income;
		}
		
		public long GetIncome(BalanceRecordPeriod period, BalanceRecordType type){
			return balanceRecords_[period].incomes_[type];
		}
		
		public void ResetIncome(BalanceRecordPeriod period){
			Dictionary<BalanceRecordType, long> incomes = balanceRecords_[period].incomes_;
			// Walks type values 0 to Count-1 by cast, so it relies on the types being numbered
			// that way.
			for(int i = 0; i < incomes.Count; i++){
				incomes[(BalanceRecordType)i] = 0;
			}
		}
		
		public long ComputeIncomeSubtotal(BalanceRecordPeriod period){
			long subtotal = 0;
			foreach(var income in balanceRecords_[period].incomes_){
				subtotal += income.Value;
			}
			return subtotal;
		}
		#endregion
		
		#region 支出
		public void AddExpense(BalanceRecordPeriod period, BalanceRecordType type, long expense){
			balanceRecords_[period].expenses_[type] += expense;
		}
		
		public long GetExpense(BalanceRecordPeriod period, BalanceRecordType type){
			return balanceRecords_[period].expenses_[type];
		}
		
		public void ResetExpense(BalanceRecordPeriod period){
			Dictionary<BalanceRecordType, long> expenses = balanceRecords_[period].expenses_;
			for(int i = 0; i < expenses.Count; i++){
				expenses[(BalanceRecordType)i] = 0;
			}
		}
		
		public long ComputeExpenseSubtotal(BalanceRecordPeriod period){
			long subtotal = 0;
			foreach(var expense in balanceRecords_[period].expenses_){
				subtotal += expense.Value;
			}
			return subtotal;
		}
		#endregion
		
		/// <summary>
		/// Net for one period, for example incomes of 500 and expenses of 200 give 300; a loss
		/// comes back negative.
		/// </summary>
		public long ComputeTotal(BalanceRecordPeriod period){
			long incomeSubtotal = ComputeIncomeSubtotal(period);
			long expenseSubtotal = ComputeExpenseSubtotal(period);
			return incomeSubtotal - expenseSubtotal;
		}

		#region 利益収録
		public void RecordProfit(int month){
			// Stores the monthly net, held within the int range; month must be 0 to 11 or the
			// array index throws.
			profits_[month] = (int)Math.Clamp(ComputeTotal(BalanceRecordPeriod.Monthly), int.MinValue, int.MaxValue);
		}
		
		public int GetProfit(int month){
			return profits_[month];
		}
		
		public void ResetProfits(){
			for(int i = 0; i < profits_.Length; i++){
				profits_[i] = 0;
			}
		}
		#endregion
		
		public byte[] Serialize(){
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os,balanceRecords_.Count);
			foreach(KeyValuePair<BalanceRecordPeriod, BalanceRecord> pair in balanceRecords_){
				pair.Value.Serialize(os);
			}
			
			StreamUtil.WriteArray(os,profits_,4);
			return os.ToByteArray();
		}
		
		/// <summary>
		/// Period keys come from read position, so the first record becomes period 0, the second
		/// period 1, and so on.
		/// </summary>
		public void Deserialize(byte[] data){
			ByteArrayInputStream ins = new ByteArrayInputStream(data);
			
			balanceRecords_ = new Dictionary<BalanceRecordPeriod, BalanceRecord>();
			var length = StreamUtil.ReadInt(ins);
			for(var i = 0; i < length; i++){
				BalanceRecord value = new BalanceRecord();
				value.Deserialize(ins);
				balanceRecords_.Add((BalanceRecordPeriod)i,value);
			}
			
			profits_ = StreamUtil.ReadArray<int[]>(ins,4);
		}
	}
}
