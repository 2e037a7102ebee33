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
        // town research, its 決定 (paid in money), and the start's event closed.
        static readonly string START_TOWN_RESEARCH = RESEARCH_MENU + "tap 50 174;frames 3;" + Repeat("key select;frames 50;", 6);
        // The running slot's すぐ完成 dialog, answered.
        const string FINISH_NOW = "tap 100 120;frames 3;key select;frames 30;screen;key select;frames 40;";

        [Fact]
        public void TownResearchFinishedForCoinsArrivesAsMailAndItsResult() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(true) + START_TOWN_RESEARCH + "screen;" + FINISH_NOW
                    + "key soft2;frames 30;key soft2;frames 30;screen;"
                    // the mail icon, its first-time help closed, the mail opened and read
                    + "tap 210 70;frames 40;key select;frames 40;key select;frames 40;key select;frames 60;screen", debug: true);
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
            // G2: debug menu with coins and (holding right on row 16) lamps; main menu, 研究開発; recruit
        // into slot 0 and open its research menu.
        static string OpenMenus(bool coins, int lamps) {
            return "key 0;frames 3;" + Repeat("key down;frames 1;", 15) + (coins ? "key right;frames 1;" : "") + "key down;frames 1;"
                + (lamps > 0 ? "hold right " + lamps + ";" : "") + Repeat("key down;frames 1;", 5) + "key select;frames 2;key soft2;frames 5;";
        }
        const string RESEARCH = "tap 12 79;frames 20;key down;frames 20;key select;frames 20;";
        const string RESEARCH_MENU = RESEARCH + "key select;frames 50;key select;frames 10;key select;frames 30;key select;frames 30;key select;frames 30;key select;frames 30;";
        const string DEVELOP = "key select;frames 30;key select;frames 30;key select;frames 30;screen;key select;frames 30;screen;";

        [Fact]
        public void NextFreeSlotIsBoughtForCoins() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(true, 0) + RESEARCH + "tap 60 230;frames 5;key select;frames 20;screen;key select;frames 30;screen", debug: true);
                Assert.Contains("研究員枠を増やしますか？", output);
                Assert.Contains("text 115,230 研究員を募集する", output);
                Assert.Contains("text 87,275 20", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void SlotWithTooFewCoinsIsRefused() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(false, 0) + RESEARCH + "tap 60 230;frames 5;key select;frames 20;key select;frames 30;screen", debug: true);
                Assert.Contains("コインが足りません", output);
                Assert.DoesNotContain("text 115,230 研究員を募集する", output);
            }
        }

        [Fact]
        public void TrainDevelopmentStartsForLamps() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(true, 60) + RESEARCH_MENU + DEVELOP, debug: true);
                Assert.Contains("text 115,110 地下鉄車両の研究", output);
                Assert.Contains("車両の開発を開始しました", output);
                Assert.Contains("現在 地下鉄車両の研究を実施中", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        // The start's 10 points pay the subway car research (10), so the refusal is shown on 本屋 (50).
        [Fact]
        public void DevelopmentWithTooFewLampsIsRefused() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(true, 0) + RESEARCH_MENU + "tap 150 100;frames 3;" + DEVELOP, debug: true);
                Assert.Contains("text 93,93 本屋の研究", output);
                Assert.Contains("ポイントが足りません", output);
                Assert.DoesNotContain("設備の投資を開始しました", output);
            }
        }

        // Facility investment (本屋, 24 game hours); game hours pass (debug fast-forward key 4,
        // news closed as it comes); the report mail opens and its reward unlocks the facility.
        [Fact]
        public void FacilityInvestmentRunsOverGameHoursAndArrivesAsMail() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(true, 60) + RESEARCH_MENU + "tap 150 100;frames 3;" + DEVELOP
                    + "key select;frames 30;key select;frames 50;key soft2;frames 20;key soft2;frames 20;" + Repeat("hold 4 100;frames 2;key select;frames 40;", 6)
                    + "tap 210 70;frames 40;key select;frames 40;screen;key select;frames 40;key select;frames 40;screen", debug: true);
                Assert.Contains("設備の投資を開始しました", output);
                Assert.Contains("text 96,65 研究報告", output);
                Assert.Contains("「本屋」を建てられるようになりました！", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void DismissAsksThenTheResearcherLeavesWithATalk() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + OpenMenus(false, 0) + RESEARCH_MENU + "tap 150 265;frames 3;key select;frames 20;screen;key right;frames 3;key select;frames 30;screen", debug: true);
                Assert.Contains("解雇しますか?", output);
                Assert.Contains("ブリリン博士が研究所を去りました。", output);
                Assert.Contains("text 115,130 研究員を募集する", output);
                Assert.Contains("text 12,322 ブリリン博士", output);
            }
        }
    }
}
