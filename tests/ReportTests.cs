using System.Linq;
using Xunit;

namespace Game.Tests {
    /// <summary>Reports, levels and ranking, run as a player would.</summary>
    public class ReportTests {
        const string START = BootTests.NEW_GAME;
        // Debug screen (key 0 with GAME_DEBUG=1) with its cursor moved down n rows.
        static string DebugRow(int n) {
            return ";key 0;frames 2" + string.Concat(Enumerable.Repeat(";key down", n));
        }
        // Debug row 21 opens every menu.
        static readonly string ALL_MENUS = DebugRow(21) + ";key select;frames 2";
        // The main menu's item tab (2); its items アイテム .. ハイスコア at y 73, 109, .. 217.
        const string ITEM_TAB = ";key soft2;frames 5;tap 16 160;frames 3";

        [Fact]
        public void TownLevelUpShowsTheMapLevelUpGivesItsCoinsAndBringsTheFloorMail() {
            using (GameRun run = new GameRun()) {
                // Population row (17) raised to 4,000, then the town level-up row (24).
                string o = run.Run(START + DebugRow(17) + ";key right;key right;key right" + string.Concat(Enumerable.Repeat(";key down", 7))
                    + ";key select;frames 10;screen;key select;frames 3;screen", debug: true);
                string[] parts = o.Split("form ");
                Assert.Contains("text 120,34 ひかり町", parts[1]);
                Assert.Contains("text 120,49 1500人", parts[1]);
                Assert.StartsWith("GameForm 2", parts[2]);
                Assert.Contains("text 223,37 5\n", parts[2]);
                // The grown town brings the floor mail (駅の増築).
                Assert.Contains("text 28,312 お便りが届きました", parts[2]);
            }
        }

        [Fact]
        public void YearEndReportRanksTheStationAndItsBonusIsGiven() {
            using (GameRun run = new GameRun()) {
                // Month row (20) set to December; the debug fast-forward (key 4) runs to the year's end,
                // closing the news it brings; the last tap closes the yearly report.
                string days = string.Concat(Enumerable.Repeat(";hold 4 100;screen;tap 189 253;frames 3", 16));
                string o = run.Run(START + DebugRow(20) + ";key left;frames 2;key soft2;frames 3" + days
                    + ";screen;key soft2;frames 60;screen;key select;frames 3;screen", debug: true);
                string[] parts = o.Split("form ");
                string report = parts.Last(p => p.Contains("1年目の年間報告書"));
                string total = System.Text.RegularExpressions.Regex.Match(report, @"text 229,246 (\d+)\n").Groups[1].Value;
                Assert.NotEqual("", total);
                // December's population growth, a tenth of its customers, is the year's 人口増加.
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(report, @"text 174,139 ([\d,]+)人\ntext 174,155 ([\d,]+)人");
                Assert.Equal(int.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.AllowThousands) / 10, int.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.AllowThousands));
                string ranking = parts[parts.Length - 3];
                Assert.Contains("text 120,22 年間全国ランキング", ranking);
                Assert.Contains("text 10,342 1\ntext 53,342 はこにわ駅\ntext 230,342 " + int.Parse(total).ToString("#,0") + "pt", ranking);
                Assert.Contains("text 218,344 ﾎﾞｰﾅｽ", ranking);
                // First place gets the 1位 row: 10 coins, 1,000万.
                Assert.Contains("text 135,-11 ランクインボーナス", parts[parts.Length - 2]);
                Assert.Contains("text 40,58 1,000万", parts[parts.Length - 2]);
                Assert.Contains("text 118,189 車両「特急ひかり号」を手に入れました！", parts[parts.Length - 1]);
                Assert.Contains("text 207,17 10\n", parts[parts.Length - 1]);
            }
        }

        [Fact]
        public void HighScoreShowsTheYearlyScoreAndItsRankingSaysNotSignedIn() {
            using (GameRun run = new GameRun()) {
                // Debug row 63: the yearly report of seven results of 9999999; select opens the ranking,
                // whose ﾎﾞｰﾅｽ opens the bonus and its car; then the main menu's ハイスコア, whose select
                // saves and opens the social ranking.
                string o = run.Run(START + ALL_MENUS + string.Concat(Enumerable.Repeat(";key down", 42)) + ";key select;frames 5;screen"
                    + ";key select;frames 3;key soft2;frames 60;key select;frames 60;key select;frames 5;key soft2;frames 3"
                    + ITEM_TAB + ";tap 57 217;frames 2;key select;frames 5;screen;key select;frames 5;screen", debug: true);
                string[] parts = o.Split("form ");
                Assert.Contains("text 229,246 21199995\n", parts[1]);
                Assert.Contains("text 118,122 21,199,995pt", parts[2]);
                Assert.Contains("dialog Lobi: ランキング: ログインしていません", parts[2]);
                Assert.Contains("text 115,110 ゲームセーブ完了", parts[3]);
            }
        }

        [Fact]
        public void ChatSaysNotSignedInAndClosesToTheMenu() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(START + ALL_MENUS + ";key soft2;frames 3" + ITEM_TAB + ";tap 57 181;frames 2;key select;frames 5;screen", debug: true);
                Assert.Contains("dialog Lobi: チャット: ログインしていません", o);
                Assert.Contains("text 57,181 チャット", o.Substring(o.LastIndexOf("form ")));
            }
        }

        [Fact]
        public void MapLoadShowsItsProgressThenTheGameScreen() {
            using (GameRun run = new GameRun()) {
                // Map select's 決定, then この駅ではじめる: the map load, a frame at a time.
                string frames = string.Concat(Enumerable.Repeat(";frames 1;screen", 25));
                string o = run.Run(BootTests.TITLE + ";tap 120 258;frames 30;tap 118 226;frames 30;key select" + frames + ";frames 60;screen");
                string[] parts = o.Split("form ");
                Assert.Single(parts, p => p.Contains("text 120,90 ただいま読み込み中…"));
                Assert.StartsWith("GameForm 2", parts[parts.Length - 1]);
            }
        }
    }
}
