/*
 * Checks that game's saved records round-trip through the java.io stream stubs, and checks the
 * arithmetic of BalanceRecordManager's books. The books keep income and expense amounts per period
 * and per kind. Subtotals add up a period's kinds, the total subtracts expense from income, and
 * RecordProfit stores the Monthly total under an index. GetInstance returns one shared instance,
 * so each test starts with Init or Deserialize. The AppData collection keeps these tests from
 * running at the same time as each other.
 */
using game;
using java.io;
using Xunit;

namespace Game.Tests {
    [Collection("AppData")]
    public class BalanceRecordTests {
        [Fact]
        public void AreaSerializeReadsBackEqual() {
            Area area = new Area(3, 2, 5, 7, 4, 6);
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            area.Serialize(os);
            Area read = new Area();
            read.Deserialize(new ByteArrayInputStream(os.ToByteArray()));
            // The six constructor arguments come back in this field order, so the test also pins
            // which argument fills which field.
            Assert.Equal(new[] { 3, 2, 5, 7, 4, 6 }, new[] { read.id_, read.floor_, read.xi, read.yi, read.width, read.height });
        }

        [Fact]
        public void BooksKeepPeriodsAndTypesApartAndComputeTotals() {
            BalanceRecordManager brm = BalanceRecordManager.GetInstance();
            // Init clears whatever earlier tests left in the shared instance; the sums below
            // assume the books start empty.
            brm.Init();
            brm.AddIncome(BalanceRecordPeriod.Monthly, BalanceRecordType.Fare, 500);
            brm.AddIncome(BalanceRecordPeriod.Monthly, BalanceRecordType.Tenant, 300);
            brm.AddIncome(BalanceRecordPeriod.Yearly, BalanceRecordType.Fare, 9000);
            brm.AddExpense(BalanceRecordPeriod.Monthly, BalanceRecordType.Research, 1000);

            Assert.Equal(500, brm.GetIncome(BalanceRecordPeriod.Monthly, BalanceRecordType.Fare));
            // Daily got no entries, so a period and kind that were never touched read as 0.
            Assert.Equal(0, brm.GetIncome(BalanceRecordPeriod.Daily, BalanceRecordType.Fare));
            // 500 of Fare plus 300 of Tenant; the Yearly 9000 stays in its own period.
            Assert.Equal(800, brm.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly));
            Assert.Equal(1000, brm.ComputeExpenseSubtotal(BalanceRecordPeriod.Monthly));
            // The total is the income subtotal minus the expense subtotal: 800 - 1000 = -200.
            Assert.Equal(-200, brm.ComputeTotal(BalanceRecordPeriod.Monthly));

            brm.RecordProfit(4);
            // The profit is the Monthly total at the moment of the call; the Yearly 9000 is not
            // part of it.
            Assert.Equal(-200, brm.GetProfit(4));

            brm.ResetIncome(BalanceRecordPeriod.Monthly);
            brm.ResetExpense(BalanceRecordPeriod.Monthly);
            Assert.Equal(0, brm.ComputeTotal(BalanceRecordPeriod.Monthly));
            // Resetting Monthly leaves Yearly untouched, and Yearly has no expense, so its total
            // is its income.
            Assert.Equal(9000, brm.ComputeTotal(BalanceRecordPeriod.Yearly));
        }

        [Fact]
        public void BooksSerializeRestoresRecordsAndProfits() {
            BalanceRecordManager brm = BalanceRecordManager.GetInstance();
            brm.Init();
            // An amount beyond int range checks that amounts are written and read as 64-bit
            // values.
            brm.AddIncome(BalanceRecordPeriod.Yearly, BalanceRecordType.Tenant, 1234567890123L);
            brm.AddExpense(BalanceRecordPeriod.Monthly, BalanceRecordType.Construction, 70);
            brm.RecordProfit(11);
            byte[] data = brm.Serialize();

            // Init runs first, so the values checked can only come from data.
            brm.Init();
            brm.Deserialize(data);
            Assert.Equal(1234567890123L, brm.GetIncome(BalanceRecordPeriod.Yearly, BalanceRecordType.Tenant));
            Assert.Equal(70, brm.GetExpense(BalanceRecordPeriod.Monthly, BalanceRecordType.Construction));
            // -70 is the Monthly total alone, again without the Yearly income.
            Assert.Equal(-70, brm.GetProfit(11));
        }

        [Fact]
        public void BooksFromASaveWithFewerKindsTakeTheNewKinds() {
            // Three periods of three kinds each: a save written before 建設 and 研究 were kinds.
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            // The bytes written here are an int 3, then six groups of an int 3 and three longs of
            // 5 (income and expense for three periods, three kinds each), then twelve zero ints
            // through WriteArray.
            bririlin.unity.util.StreamUtil.WriteInt(os, 3);
            for (int k = 0; k < 6; k++) {
                bririlin.unity.util.StreamUtil.WriteInt(os, 3);
                for (int i = 0; i < 3; i++) {
                    bririlin.unity.util.StreamUtil.WriteLong(os, 5);
                }
            }
            bririlin.unity.util.StreamUtil.WriteArray(os, new int[12], 4);
            BalanceRecordManager brm = BalanceRecordManager.GetInstance();
            // There is no Init here: the sums below hold only if Deserialize replaces whatever the
            // shared instance held.
            brm.Deserialize(os.ToByteArray());
            brm.AddIncome(BalanceRecordPeriod.Monthly, BalanceRecordType.Research, 7);
            brm.AddExpense(BalanceRecordPeriod.Yearly, BalanceRecordType.Construction, 9);
            // Three Monthly income kinds of 5 plus the 7 of Research give 15 + 7 = 22, so the load
            // gave the missing kind a slot.
            Assert.Equal(22, brm.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly));
            // Likewise, three kinds of 5 plus the 9 of Construction give 15 + 9 = 24 for Yearly
            // expense.
            Assert.Equal(24, brm.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly));
        }
    }
}
