using System.Linq;
using Xunit;

namespace Game.Tests {
    public class ResearchTests {
        const string START = "frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 100;";
        // Debug menu: row 15 adds 10 coins with right, row 21 opens every menu.
        static string OpenMenus(bool coins) {
            return "key 0;frames 3;" + string.Concat(Enumerable.Repeat("key down;frames 1;", 15))
                + (coins ? "key right;frames 1;" : "") + string.Concat(Enumerable.Repeat("key down;frames 1;", 6))
                + "key select;frames 2;key soft2;frames 5;";
        }
        static string Repeat(string s, int n) {
            return string.Concat(Enumerable.Repeat(s, n));
        }
        // Main menu, 運営, 研究開発; recruit the researcher into slot 0; its menu, 周辺開発, the first
        // town research, and its 決定 (paid in money).
        static readonly string START_TOWN_RESEARCH = "tap 12 79;frames 20;key down;frames 20;key select;frames 20;key select;frames 20;frames 30;key select;frames 10;"
            + Repeat("key select;frames 30;", 9) + "frames 30;key select;frames 30;tap 60 200;frames 5;key select;frames 30;key select;frames 40;key select;frames 30;key select;frames 40;key select;frames 30;"
            + "tap 50 174;frames 3;" + Repeat("key select;frames 40;", 4);
        // The running slot's すぐ完成 dialog, answered.
        const string FINISH_NOW = "tap 100 120;frames 3;key select;frames 30;screen;key select;frames 40;";

        [Fact]
        public void TownResearchFinishedForCoinsArrivesAsMailAndItsResult() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(true) + START_TOWN_RESEARCH + "screen;" + FINISH_NOW
                    + Repeat("key select;frames 40;", 3) + "key soft2;frames 30;key soft2;frames 30;key soft2;frames 30;screen;"
                    + "tap 210 70;frames 40;key select;frames 40;key right;frames 20;key select;frames 40;key select;frames 60;screen", debug: true);
                Assert.Contains("text 125,119 現在 町の開発を実施中", output);
                Assert.Contains("すぐ完成させますか？", output);
                Assert.Contains("報告が届きました", output);
                Assert.Contains("text 140,200 1,000人", output);
                Assert.Contains("text 165,200 1,500人", output);
                Assert.Contains("text 165,216 5", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void FinishNowWithTooFewCoinsIsRefused() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(false) + START_TOWN_RESEARCH + FINISH_NOW + "screen", debug: true);
                Assert.Contains("text 125,119 現在 町の開発を実施中", output);
                Assert.Contains("text 115,110 コインが足りません", output);
                Assert.DoesNotContain("報告が届きました", output);
            }
        }

        [Fact]
        public void BalanceReportShowsMonthThenYear() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + "tap 12 79;frames 20;key down;frames 5;key down;frames 5;key down;frames 20;tap 55 180;frames 3;key select;frames 40;key select;frames 30;screen;key right;frames 5;screen");
                Assert.Contains("text 10,60 収支一覧 1/2", output);
                Assert.Contains("text 17,84 今月", output);
                Assert.Contains("text 10,60 収支一覧 2/2", output);
                Assert.Contains("text 17,84 今年", output);
                Assert.Contains("text 29,185 研究", output);
                Assert.DoesNotContain("Exception", output);
            }
        }
    }
}
