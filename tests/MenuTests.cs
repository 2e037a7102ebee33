using Xunit;

namespace Game.Tests {
    public class MenuTests {
        const string TO_GAME = "frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 100;";
        // Main menu, info tab (3).
        const string INFO_TAB = "key soft2;frames 5;tap 16 208;frames 3;";
        // The info tab's list dragged to its end: items 4 to 8 (セーブ .. ゲーム終了) at y 57, 93, .. 201.
        const string INFO_END = INFO_TAB + "drag 57 230 57 40;frames 2;";
        // タイトルへ (item 7 once dragged to the end) chosen: back at the title, its スタート shown.
        const string TO_TITLE = "tap 57 175;frames 2;key select;frames 60;";
        internal const string BACK_TO_TITLE = INFO_END + TO_TITLE;
        const string DEBUG_ROW = "key 0;frames 2;";

        [Fact]
        public void DebugMoneyCheatShowsInTopBar() {
            using (GameRun run = new GameRun()) {
                string downs = string.Concat(System.Linq.Enumerable.Repeat("key down;", 14));
                string output = run.Run(TO_GAME + "key 0;frames 2;screen;" + downs + "key right;frames 2;key soft2;frames 3;screen", debug: true);
                Assert.Contains("form DebugForm 10", output);
                Assert.Contains("text 20,20 吹き出し画像", output);
                Assert.Contains("13,000万", output.Substring(output.LastIndexOf("form GameForm")));
            }
        }

        [Fact]
        public void DebugKeyDoesNothingWithoutDebug() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(TO_GAME + "key 0;frames 2;screen");
                Assert.Contains("form GameForm 2", output);
                Assert.DoesNotContain("DebugForm", output);
            }
        }

        [Fact]
        public void MainMenuTabShowsItsItemsAndOpensBalanceReport() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(TO_GAME + INFO_TAB + "screen;tap 57 181;frames 2;key select;frames 5;screen");
                Assert.Contains("text 57,73 お客一覧", output);
                Assert.Contains("text 57,181 収支報告", output);
                Assert.Contains("text 95,84 収入", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void MainMenuListScrollsByDragToBackToTitle() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(TO_GAME + INFO_END + "screen;" + TO_TITLE + "screen");
                Assert.Contains("touch 41,201,32,32 786440", output);
                Assert.Contains("form TitleForm", output.Substring(output.LastIndexOf("form ")));
            }
        }

        [Fact]
        public void ExitAsksThenYesEndsTheProgram() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(TO_GAME + INFO_END + "tap 57 210;frames 2;key select;frames 5;screen;tap 170 170;frames 2;key select;frames 5;screen");
                Assert.Contains("text 115,110 ゲームを終了します", output);
                Assert.Equal(1, output.Split("form ").Length - 1);
            }
        }

        [Fact]
        public void ManualPagesEndWithAboutPage() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(TO_GAME + INFO_END + "tap 57 140;frames 2;key select;frames 10;screen;key right;frames 2;key right;frames 2;screen");
                Assert.Contains("遊び方 1 / 3", output);
                Assert.Contains("text 120,118 このゲームについて", output.Substring(output.LastIndexOf("form ")));
            }
        }

        [Fact]
        public void SettingsSliderValueStaysInSystemSave() {
            const string SOUND_PAGE = TO_GAME + INFO_END + "tap 57 100;frames 2;key select;frames 3;tap 180 60;frames 2;";
            using (GameRun run = new GameRun()) {
                string output = run.Run(SOUND_PAGE + "drag 126 112 170 112;frames 2;screen;key soft2;frames 3");
                Assert.Contains("text 87,112 5", output);
                output = run.Run(SOUND_PAGE + "screen");
                Assert.Contains("text 34,112 BGM", output);
                Assert.Contains("text 87,112 5", output);
            }
        }

        [Fact]
        public void NewsDeleteAfterYesRemovesItsMail() {
            using (GameRun run = new GameRun()) {
                string downs = string.Concat(System.Linq.Enumerable.Repeat("key down;", 76));
                // Debug row 76 receives every mail; the mail icon opens the mailbox (select closes its first-time help); row 2 is a news; tapping はい confirms.
                string output = run.Run(TO_GAME + DEBUG_ROW + downs + "key select;frames 5;tap 216 76;frames 45;key select;frames 2;"
                        + "tap 100 109;frames 2;key select;frames 5;screen;tap 60 250;frames 3;tap 170 120;frames 3;screen", debug: true);
                Assert.Contains("text 8,103 WWWWWWWWWWに新しい駅ができました！", output);
                string last = output.Substring(output.LastIndexOf("form "));
                Assert.Contains("text 10,12 メール 4通", last);
                Assert.DoesNotContain("ひかり新聞", last);
            }
        }

        [Fact]
        public void DebugCharaEventRowRunsForCharacter11() {
            using (GameRun run = new GameRun()) {
                string downs = string.Concat(System.Linq.Enumerable.Repeat("key down;", 38));
                string output = run.Run(TO_GAME + DEBUG_ROW + downs + "key select;frames 5;screen", debug: true);
                Assert.Contains("鉄道ファンが この駅の常連になりまし", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void DebugMapChangeStartsTheMapOnANeverSavedGame() {
            using (GameRun run = new GameRun()) {
                // Row 49 ﾏｯﾌﾟ変更 to map 1 before any save: a new game on みなと町 (the main menu's info tab names it).
                string ups = string.Concat(System.Linq.Enumerable.Repeat("key up;", 33));
                string output = run.Run(TO_GAME + DEBUG_ROW + ups + "key right;frames 2;key select;frames 40;screen;key soft2;frames 10;tap 16 208;frames 5;screen", debug: true);
                Assert.Contains("text 225,289 駅長さん、ようこそ！", output);
                Assert.Contains("text 68,262 みなと町", output);
            }
        }

        [Fact]
        public void NationalRankingAfterTheYearlyReportClosesWithItsBonusKey() {
            using (GameRun run = new GameRun()) {
                // Row 63 年間報告; select goes on to the national ranking, whose left soft key ﾎﾞｰﾅｽ leaves it (rank 1: the bonus).
                string ups = string.Concat(System.Linq.Enumerable.Repeat("key up;", 19));
                string output = run.Run(TO_GAME + DEBUG_ROW + ups + "key select;frames 30;key select;frames 30;screen;key soft1;frames 10;screen", debug: true);
                string[] s = output.Split("\nform ");
                Assert.Contains("text 120,22 年間全国ランキング", s[s.Length - 2]);
                Assert.Contains("text 21,344 ﾎﾞｰﾅｽ", s[s.Length - 2]);
                Assert.DoesNotContain("年間全国ランキング", s[s.Length - 1]);
                Assert.Contains("おこづかい", s[s.Length - 1]);
            }
        }

        [Fact]
        public void FacilityInfoFromFacilityListShowsBothPages() {
            using (GameRun run = new GameRun()) {
                string downs = string.Concat(System.Linq.Enumerable.Repeat("key down;", 21));
                // Debug row 21 opens every menu; info tab item 2 is the facility list.
                string output = run.Run(TO_GAME + DEBUG_ROW + downs + "key select;frames 2;key soft2;frames 3;" + INFO_TAB
                        + "tap 57 140;frames 2;key select;frames 10;tap 100 110;frames 2;key select;frames 10;screen;key down;frames 3;screen", debug: true);
                Assert.Contains("text 10,60 施設の情報 1 / 2", output);
                Assert.Contains("text 135,85 売店", output);
                string last = output.Substring(output.LastIndexOf("form "));
                Assert.Contains("text 10,60 施設の情報 2 / 2", last);
                Assert.Contains("text 118,80 周辺設備からの相性", last);
            }
        }
    }
}
