/*
 * Drives the research lab, facility investment, researcher and customer-target screens through
 * GameRun as key, tap and frame scripts, and checks the text the game draws. Each test builds one
 * semicolon-separated script from the shared fragments below (debug setup, menu navigation, dialog
 * answers) and runs it with debug on. Every "screen" step dumps a screen, so splitting the output
 * on "form " gives the dumps in order, with index 1 the first. The fragments must be joined in the
 * order they are played: debug setup, then the research or target menu, then the action under
 * test. Frame waits give each screen time to open before the next input.
 */
using System.Linq;
using Xunit;

namespace Game.Tests {
    public class ResearchTests {
        const string START = GameRun.NEW_GAME;
        // Debug menu: row 15 adds 10 coins with right, row 21 opens every menu.
        static string OpenMenus(bool coins) {
            // Fifteen downs reach the coin row and six more row 21, so the optional right lands on
            // row 15 and select on the every-menu row. The resulting string is the same, character
            // for character, as OpenMenus(coins, 0).
            return "key 0;frames 3;" + string.Concat(Enumerable.Repeat("key down;frames 1;", 15))
                + (coins ? "key right;frames 1;" : "") + string.Concat(Enumerable.Repeat("key down;frames 1;", 6))
                + "key select;frames 2;key soft2;frames 5;";
        }
        /// <summary>
        /// Joins n copies of s with nothing between them; an n of 0 gives an empty string.
        /// </summary>
        static string Repeat(string s, int n) {
            return string.Concat(Enumerable.Repeat(s, n));
        }
        // Main menu, 運営, 研究開発; recruit the researcher into slot 0; its menu, 周辺開発 (its list
        // shown), the first town research, its 決定 (paid in money), and the start's event closed.
        static readonly string START_TOWN_RESEARCH = RESEARCH_MENU + "tap 50 174;frames 3;key select;frames 50;screen;" + Repeat("key select;frames 50;", 4);
        // The running slot's すぐ完成 dialog, answered.
        const string FINISH_NOW = "tap 100 120;frames 3;key select;frames 30;screen;key select;frames 40;";

        [Fact]
        public void TownResearchFinishedForCoinsArrivesAsMailAndItsResult() {
            using (GameRun run = new GameRun()) {
                // Coins are added so すぐ完成 can be paid. The dump before FINISH_NOW catches the
                // running slot, and the two soft2 presses come before the mail icon is tapped at
                // 210,70.
                string output = run.Run(START + OpenMenus(true) + START_TOWN_RESEARCH + "screen;" + FINISH_NOW
                    + "key soft2;frames 30;key soft2;frames 30;screen;"
                    // the mail icon, its first-time help closed, the mail opened and read
                    + "tap 210 70;frames 40;key select;frames 40;key select;frames 40;key select;frames 60;screen", debug: true);
                // These assertions search the whole output, so each proves only that the text
                // appeared on some dump, not on which one.
                Assert.Contains("text 125,119 現在 町の開発を実施中", output);
                Assert.Contains("すぐ完成させますか？", output);
                Assert.Contains("報告が届きました", output);
                // The report draws 1,000人 and 1,500人 on the same row 200, at x 140 and 165; the 5
                // below sits in the x-165 column.
                Assert.Contains("text 140,200 1,000人", output);
                Assert.Contains("text 165,200 1,500人", output);
                Assert.Contains("text 165,216 5", output);
                // No dumped text anywhere in the run may contain Exception.
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void TownDevelopWithNothingLeftToResearchTakesNoOK() {
            using (GameRun run = new GameRun()) {
                // The town research finished for coins; the slot's menu, 周辺開発 again and its 決定.
                string output = run.Run(START + OpenMenus(true) + START_TOWN_RESEARCH + FINISH_NOW
                    + "key select;frames 10;tap 50 174;frames 3;key select;frames 20;key select;frames 10;screen", debug: true);
                // The last dump is still the 周辺の開発 list, so 決定 did not move on once there was
                // nothing left to research.
                Assert.Contains("text 10,60 周辺の開発", output.Split("form ").Last());
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void FinishNowWithTooFewCoinsIsRefused() {
            using (GameRun run = new GameRun()) {
                // Without the debug coins the すぐ完成 answer is refused, so the research keeps
                // running and no report arrives.
                string output = run.Run(START + OpenMenus(false) + START_TOWN_RESEARCH + FINISH_NOW + "screen", debug: true);
                // Index 1 is the first dump, the town research list that START_TOWN_RESEARCH shows
                // after 周辺開発 is chosen; it must not already carry a start message.
                string list = output.Split("form ")[1];
                Assert.Contains("text 10,60 周辺の開発", list);
                Assert.DoesNotContain("を開催しました", list);
                Assert.Contains("text 125,119 現在 町の開発を実施中", output);
                Assert.Contains("text 115,110 コインが足りません", output);
                Assert.DoesNotContain("報告が届きました", output);
            }
        }

        [Fact]
        public void BalanceReportShowsMonthThenYearWithTheResearchPaymentsInTheResearchRow() {
            using (GameRun run = new GameRun()) {
                // The researcher hired (20) and the town research paid (200); its message closed, the main menu's
                // 情報 tab, 収支報告.
                string output = run.Run(START + OpenMenus(false) + START_TOWN_RESEARCH + "key select;frames 30;key soft2;frames 30;"
                    + "tap 16 208;frames 3;tap 57 181;frames 2;key select;frames 5;screen;key right;frames 5;screen", debug: true);
                // [^2..] keeps the last two dumps: the 今月 page and, after key right, the 今年 page.
                string[] s = output.Split("form ")[^2..];
                Assert.Contains("text 10,60 収支一覧 1/2", s[0]);
                Assert.Contains("text 17,84 今月", s[0]);
                Assert.Contains("text 10,60 収支一覧 2/2", s[1]);
                Assert.Contains("text 17,84 今年", s[1]);
                for (int i = 0; i <= 1; i++) {
                    Assert.Contains("text 29,185 研究", s[i]);
                    // Both pages show 220万 on the 研究 row (y 185): the researcher's 20 plus the
                    // town research's 200. Both were paid within the first month, so the year's
                    // total equals the month's.
                    Assert.Contains("text 225,165 0万\ntext 225,185 220万\n", s[i]);
                }
                Assert.DoesNotContain("Exception", output);
            }
        }
            // G2: debug menu with coins and (holding right on row 16) lamps; main menu, 研究開発; recruit
        // into slot 0 and open its research menu.
        static string OpenMenus(bool coins, int lamps) {
            // Fifteen downs reach the coin row, one more reaches the lamp row 16, where right is
            // held for the given count, and five more reach row 21. That is 21 downs in all, as in
            // the one-argument overload. With lamps 0 the string equals OpenMenus(coins).
            return "key 0;frames 3;" + Repeat("key down;frames 1;", 15) + (coins ? "key right;frames 1;" : "") + "key down;frames 1;"
                + (lamps > 0 ? "hold right " + lamps + ";" : "") + Repeat("key down;frames 1;", 5) + "key select;frames 2;key soft2;frames 5;";
        }
        /// <summary>
        /// Taps the main menu's 運営 tab at 12,79 and moves down one item to 研究開発 before selecting.
        /// </summary>
        const string RESEARCH = "tap 12 79;frames 20;key down;frames 20;key select;frames 20;";
        /// <summary>
        /// Being const, this is usable by the static readonly START_TOWN_RESEARCH above. A static
        /// readonly field here would still be null when that one is built in textual order, and the
        /// concatenation would silently drop it. The selects after RESEARCH recruit into slot 0 and
        /// open its research menu.
        /// </summary>
        const string RESEARCH_MENU = RESEARCH + "key select;frames 50;key select;frames 10;key select;frames 30;key select;frames 30;key select;frames 30;key select;frames 30;";
        /// <summary>
        /// The two screen steps capture the state after the third and the fourth select, where the
        /// tests look for the start or refusal message.
        /// </summary>
        const string DEVELOP = "key select;frames 30;key select;frames 30;key select;frames 30;screen;key select;frames 30;screen;";

        [Fact]
        public void NextFreeSlotIsBoughtForCoins() {
            using (GameRun run = new GameRun()) {
                // Tapping 60,230 picks the next free slot. The first dump holds the purchase
                // question, the last shows the slot open for recruiting at 115,230.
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
                // The same path without coins: the refusal shows, and the slot at 115,230 never
                // offers recruiting.
                string output = run.Run(START + OpenMenus(false, 0) + RESEARCH + "tap 60 230;frames 5;key select;frames 20;key select;frames 30;screen", debug: true);
                Assert.Contains("コインが足りません", output);
                Assert.DoesNotContain("text 115,230 研究員を募集する", output);
            }
        }

        [Fact]
        public void TrainDevelopmentStartsForLamps() {
            using (GameRun run = new GameRun()) {
                // Holding right for 60 on the lamp row gives the points for the entry DEVELOP
                // starts without a tap, the 地下鉄車両 research.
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
                // Tapping 150,100 moves the choice to 本屋 before DEVELOP.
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
                // After the investment starts, two selects and two soft2 presses leave the menus.
                // Each of six rounds holds key 4 for 100 and closes the news with select, letting
                // the 24 game hours pass. The mail at 210,70 is then opened and read.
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
                // Tapping 150,265 asks to dismiss the researcher. The first dump holds the
                // question, and key right then select answers it.
                string output = run.Run(START + OpenMenus(false, 0) + RESEARCH_MENU + "tap 150 265;frames 3;key select;frames 20;screen;key right;frames 3;key select;frames 30;screen", debug: true);
                Assert.Contains("解雇しますか?", output);
                Assert.Contains("ブリリン博士が研究所を去りました。", output);
                // The emptied slot offers recruiting again, at 115,130.
                Assert.Contains("text 115,130 研究員を募集する", output);
                Assert.Contains("text 12,322 ブリリン博士", output);
            }
        }

        [Fact]
        public void ResearcherLevelUpFeedsItemsAndTheLevelRises() {
            using (GameRun run = new GameRun()) {
                // ﾚﾍﾞﾙｱｯﾌﾟ; 追加 opens the items, the first five set, 決定 (key 25) back and 決定 feeds them.
                string set = "";
                // Five item cells along row 136, at x 27, 61, 95, 129 and 163, each tapped and set
                // with select.
                for (int i = 0; i < 5; i++) {
                    set += "tap " + (27 + 34 * i) + " 136;frames 2;key select;frames 3;";
                }
                string output = run.Run(START + OpenMenus(true, 0) + RESEARCH_MENU + "tap 160 200;frames 2;key select;frames 10;screen;key select;frames 5;" + set
                    + "tap 172 272;frames 5;tap 118 272;frames 200;screen", debug: true);
                string[] s = output.Split("form ");
                // s[1] is the level-up screen before feeding, with level 1 at 171,173. s[2] is
                // after feeding, with level 2, 1→2 and the 5% → 6% change.
                Assert.Contains("text 171,173 1", s[1]);
                Assert.Contains("text 171,173 2", s[2]);
                Assert.Contains("1→2", s[2]);
                Assert.Contains("5% → 6%", s[2]);
            }
        }

        [Fact]
        public void ResearcherFedJustALevelsExperienceLevelsUp() {
            using (GameRun run = new GameRun()) {
                // 在庫補充セット alone: its 20 experience are the 20 of level 1.
                string output = run.Run(START + OpenMenus(true, 0) + RESEARCH_MENU + "tap 160 200;frames 2;key select;frames 10;key select;frames 5;"
                    + "tap 61 136;frames 2;key select;frames 3;tap 172 272;frames 5;tap 118 272;frames 200;screen", debug: true);
                // x 61 is the second of the five cells the previous test sets. Fed alone, it still
                // reaches level 2, shown at 153,294.
                Assert.Contains("text 153,294 2", output);
                Assert.Contains("1→2", output);
            }
        }

        [Fact]
        public void ReplaceRecruitsAnotherResearcherIntoTheSlot() {
            using (GameRun run = new GameRun()) {
                // 入れ替える; the offered researcher taken for money; the talk closed.
                string output = run.Run(START + OpenMenus(true, 0) + RESEARCH_MENU + "tap 65 268;frames 2;key select;frames 10;screen;key select;frames 10;screen;"
                    + "key select;frames 30;key select;frames 30;key select;frames 30;screen", debug: true);
                string[] s = output.Split("form ");
                // s[1] is the replace offer, with money at 2,980万. s[2], after hiring, shows
                // 2,970万, so hiring took 10万.
                Assert.Contains("ブリリン博士と入替", s[1]);
                Assert.Contains("text 143,2 2,980万", s[1]);
                Assert.Contains("ワイロ君さんを採用しました", s[2]);
                Assert.Contains("text 143,2 2,970万", s[2]);
                Assert.Contains("text 55,139 ワイロ君", s[3]);
            }
        }

        // A target slot's box shows the customer's name and his generation by turns.
        static bool ShowsTarget(string screen, int x, int y, string name, string generation) {
            // The box alternates its text, so a dump may catch either the name at (x, y) or the
            // generation 29 left and 36 down. For the first box at 101,119, the generation is
            // looked for at 72,155.
            return screen.Contains("text " + x + "," + y + " " + name) || screen.Contains("text " + (x - 29) + "," + (y + 36) + " " + generation);
        }
        // Main menu, 運営, 動向調査.
        const string TARGETS = "tap 12 79;frames 20;key down;frames 20;tap 57 181;frames 2;key select;frames 20;";

        [Fact]
        public void TargetSlotPicksFromTheCustomerListAndShowsInfoToChange() {
            using (GameRun run = new GameRun()) {
                // The empty first slot opens the list (pick mode); its second page's ブリリン君 chosen;
                // the filled slot opens his info; ターゲット変更 opens the list again, and カッパ (third page);
                // 外す clears the slot.
                string output = run.Run(START + OpenMenus(true, 0) + TARGETS + "key select;frames 10;key right;frames 3;tap 60 125;frames 2;key select;frames 10;screen;"
                    + "key select;frames 10;screen;tap 118 300;frames 10;key right;frames 3;key right;frames 3;tap 60 125;frames 2;key select;frames 10;screen;"
                    + "key soft1;frames 5;screen", debug: true);
                // key right pages once to the second page and twice to the third, and 60,125 is
                // the first row of the page shown.
                string[] s = output.Split("form ");
                Assert.True(ShowsTarget(s[1], 101, 119, "ブリリン君", "学生"));
                Assert.Contains("text 10,60 お客さん情報", s[2]);
                Assert.Contains("ターゲット変更", s[2]);
                Assert.True(ShowsTarget(s[3], 101, 119, "カッパ", "大人"));
                // カッパ replaced ブリリン君 in the same first box rather than filling another one.
                Assert.False(ShowsTarget(s[3], 101, 119, "ブリリン君", "学生"));
                Assert.Contains("text 21,344 外す", s[3]);
                // After soft1 (外す), the first box reads 未設定 at 69,141.
                Assert.Contains("text 69,141 未設定", s[4]);
            }
        }

        [Fact]
        public void TargetAutoPickPaysLampsAndASlotIsCleared() {
            using (GameRun run = new GameRun()) {
                // おまかせ (5 lamps), its event closed while the recommendations attach; 外す clears slot 1.
                string output = run.Run(START + OpenMenus(true, 0) + TARGETS + "tap 118 301;frames 40;key select;frames 40;screen;key soft1;frames 5;screen", debug: true);
                string[] s = output.Split("form ");
                // With the start's 10 points, the 5-lamp おまかせ leaves the counter at 173,17 reading
                // 5.
                Assert.Contains("text 173,17 5", s[1]);
                Assert.True(ShowsTarget(s[1], 101, 119, "ブリリン君", "学生"));
                Assert.True(ShowsTarget(s[1], 210, 119, "カッパ", "大人"));
                Assert.Contains("text 21,344 外す", s[1]);
                Assert.Contains("text 69,141 未設定", s[2]);
                // 外す emptied only the first box; the second, at x 210, still holds カッパ.
                Assert.True(ShowsTarget(s[2], 210, 119, "カッパ", "大人"));
            }
        }

        [Fact]
        public void LockedTargetsLevelCapUnlocksFromItsInfoForLamps() {
            using (GameRun run = new GameRun()) {
                // Debug rows 11 (every item) and 21 (every menu); 花束 (item box) given nine times to
                // ブリリン君 (the customer list's second page) brings him to the cap, Lv10.
                const string GIVE = "tap 118 300;frames 10;key right;frames 3;tap 60 125;frames 2;key select;frames 10;key select;frames 20;key select;frames 20;key select;frames 20;";
                // Eleven downs reach row 11 (every item) and ten more reach row 21 (every menu),
                // the same row OpenMenus selects. 12,175 and 80,90 then open the item box and pick
                // 花束 before the nine GIVE rounds.
                string setup = "key 0;frames 3;" + Repeat("key down;frames 1;", 11) + "key select;frames 2;" + Repeat("key down;frames 1;", 10) + "key select;frames 2;key soft2;frames 5;"
                    + "tap 12 175;frames 20;key select;frames 10;tap 80 90;frames 2;key select;frames 3;" + Repeat(GIVE, 9) + "key soft2;frames 5;";
                // 動向調査: he fills the first slot; his info's レベル上限アップ, answered.
                string output = run.Run(START + setup + "tap 16 112;frames 3;tap 57 181;frames 2;key select;frames 20;key select;frames 10;key right;frames 3;tap 60 125;frames 2;key select;frames 10;"
                    + "key select;frames 10;screen;tap 60 300;frames 5;screen;key select;frames 40;screen", debug: true);
                // s[1] is his info with the button, and s[2] the question, Lv10 → Lv20. s[3] is
                // after answering: the counter at 173,17 reads 0 and the button is gone.
                string[] s = output.Split("form ");
                Assert.Contains("レベル上限アップ", s[1]);
                Assert.Contains("text 115,118 Lv10 → Lv20", s[2]);
                Assert.Contains("text 173,17 0", s[3]);
                Assert.Contains("レベルの上限が上がりました！", s[3]);
                Assert.DoesNotContain("レベル上限アップ", s[3]);
            }
        }
    }
}
