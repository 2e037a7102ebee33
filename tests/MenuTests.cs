using Xunit;

namespace Game.Tests {
    public class MenuTests {
        const string TO_GAME = GameRun.NEW_GAME;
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
                // Five kinds and 小計 between the table's lines, 合計 below them.
                Assert.Contains("text 29,105 運賃\ntext 29,125 家賃\ntext 29,145 施設\ntext 29,165 建設\ntext 29,185 研究\ntext 29,205 小計\n", output);
                Assert.Contains("text 29,225 合計", output);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void ALockedMenuSaysSoUntilTheFirstBuildVisitReleasesIt() {
            using (GameRun run = new GameRun()) {
                // The build tab's 駅の拡張 is locked at the start; opening 建築 (event 35, then event 7) releases it.
                const string BUILD_TAB = "key soft2;frames 5;tap 16 64;frames 3;";
                string[] s = run.Run(TO_GAME + BUILD_TAB + "tap 57 109;frames 2;key select;frames 45;screen;key select;frames 5;"
                    + "tap 57 73;frames 2;key select;frames 10;key soft3;frames 5;" + BUILD_TAB + "screen").Split("form ");
                Assert.Contains("text 118,237 このメニューはまだ使えません。", s[1]);
                Assert.Contains("text 61,109 駅の拡張", s[2]);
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
                // Debug row 76 receives every mail; the mail icon opens the mailbox (select closes its first-time help); row 3 is a news; tapping はい confirms.
                string output = run.Run(TO_GAME + DEBUG_ROW + downs + "key select;frames 5;tap 216 76;frames 45;key select;frames 2;"
                        + "tap 100 131;frames 2;key select;frames 5;screen;tap 60 250;frames 3;tap 170 120;frames 3;screen", debug: true);
                Assert.Contains("text 8,103 WWWWWWWWWWに新しい駅ができました！", output);
                string last = output.Substring(output.LastIndexOf("form "));
                Assert.Contains("text 10,12 メール 5通", last);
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
        public void FacilityInfoFromFacilityListShowsBothPages() {
            using (GameRun run = new GameRun()) {
                // Info tab item 2, the facility list, is open in a new game.
                string output = run.Run(TO_GAME + INFO_TAB
                        + "tap 57 140;frames 2;key select;frames 10;tap 100 110;frames 2;key select;frames 10;screen;key down;frames 3;screen");
                Assert.Contains("text 10,60 施設の情報 1 / 2", output);
                Assert.Contains("text 135,85 売店", output);
                string last = output.Substring(output.LastIndexOf("form "));
                Assert.Contains("text 10,60 施設の情報 2 / 2", last);
                Assert.Contains("text 118,80 周辺設備からの相性", last);
            }
        }

        // Debug row 21 opens every menu; the facility list (info tab item 2) and its first facility, the shop.
        static readonly string FACILITY_INFO = DEBUG_ROW + string.Concat(System.Linq.Enumerable.Repeat("key down;", 21)) + "key select;frames 2;key soft2;frames 3;"
                + INFO_TAB + "tap 57 140;frames 2;key select;frames 10;tap 100 110;frames 2;key select;frames 10;";
        // The shop's trader chosen from the applicants once one has applied.
        const string PICK_TRADER = "frames 650;tap 110 80;frames 20;tap 100 135;frames 5;key select;frames 20;";

        [Fact]
        public void FacilityInfoSlotEquipsThroughTheItemBoxAndRemoves() {
            using (GameRun run = new GameRun()) {
                // The first empty slot chosen opens the item box; 戻る leaves the slot empty; chosen again,
                // its first item and 決定 equip it; the notice closed, the slot chosen again and 外す
                // (soft key 1) removes it.
                string[] s = run.Run(TO_GAME + FACILITY_INFO + "tap 22 183;frames 2;key select;frames 5;screen;key soft2;frames 5;screen;"
                        + "tap 22 183;frames 2;key select;frames 5;tap 20 90;frames 2;tap 118 302;frames 5;screen;"
                        + "key select;frames 10;tap 22 183;frames 2;key select;frames 3;screen;key soft1;frames 3;screen", debug: true).Split("form ");
                Assert.Contains("アイテム 全2種", s[1]);
                Assert.Contains("text 22,183 空き", s[2]);
                Assert.DoesNotContain("をセット", s[2]);
                Assert.Contains("text 119,8 高級ショーケース をセット", s[3]);
                Assert.Contains("text 189,99 8", s[3]);
                Assert.Contains("text 21,344 外す", s[4]);
                Assert.Contains("text 22,183 空き", s[5]);
                Assert.Contains("text 189,99 7", s[5]);
            }
        }

        [Fact]
        public void FacilityLevelUpProgressCountsTheTermCustomersVisits() {
            using (GameRun run = new GameRun()) {
                // Game hours pass (debug key 4 held, news closed as it comes), then the shop's details.
                string hours = string.Concat(System.Linq.Enumerable.Repeat("hold 4 100;frames 2;key select;frames 40;", 12));
                string output = run.Run(TO_GAME + PICK_TRADER + "tap 120 80;frames 2;tap 150 290;frames 3;screen;tap 214 15;frames 5;"
                        + hours + "tap 120 80;frames 2;tap 150 290;frames 3;screen", debug: true);
                string[] s = output.Split("form ");
                Assert.Contains("ブリリン君 があと<co=ff1e1e>30回</co>利用でレベルアップ", s[1]);
                Assert.Contains("ブリリン君 があと<co=ff1e1e>", s[s.Length - 1]);
                Assert.DoesNotContain("あと<co=ff1e1e>30回", s[s.Length - 1]);
            }
        }

        [Fact]
        public void TenantSearchWithOneApplicantSaysNoOtherTraderApplies() {
            using (GameRun run = new GameRun()) {
                // Only the shop's own trader qualifies: ﾃﾅﾝﾄ再募集 says so, takes no lamps and the details stay.
                string[] s = run.Run(TO_GAME + PICK_TRADER + "tap 120 80;frames 2;tap 150 290;frames 3;tap 47 253;frames 45;screen;key select;frames 10;screen").Split("form ");
                Assert.Contains("text 118,189 他に応募する業者がいません。", s[1]);
                Assert.Contains("text 157,17 10", s[1]);
                Assert.DoesNotContain("応募する業者", s[2]);
                Assert.Contains("ﾃﾅﾝﾄ再募集", s[2]);
            }
        }

        [Fact]
        public void AShopsChargesInYenFillItsGaugeWhichSelectingItCollectsIntoTheFacilityRow() {
            using (GameRun run = new GameRun()) {
                // The item box's 在庫無限チケット used on the shop; game hours pass with the cursor on the shop, whose
                // select collects its gauge; then the balance report's 今年 page.
                string ticket = "tap 12 175;frames 20;key select;frames 5;tap 90 135;frames 2;tap 118 300;frames 5;tap 110 80;frames 3;key select;frames 45;key select;frames 5;";
                string hours = string.Concat(System.Linq.Enumerable.Repeat("hold 4 100;frames 2;key select;frames 40;", 12));
                string output = run.Run(TO_GAME + PICK_TRADER + ticket + hours + "tap 120 80;frames 3;key soft2;frames 5;" + INFO_TAB
                        + "tap 57 181;frames 2;key select;frames 5;key right;frames 3;screen", debug: true);
                string last = output.Substring(output.LastIndexOf("form "));
                Assert.Contains("text 17,84 今年", last);
                // Some 150円 uses make 万 in the 施設 row; the top bar's money was not raised by 万 a use.
                Assert.Matches(@"text 135,145 [1-9]\d*万\n", last);
                Assert.Matches(@"text 143,2 3,[01]\d\d万\n", last);
            }
        }

        [Fact]
        public void TenantSearchPaysItsLampsAndSeeksTenantsAgain() {
            using (GameRun run = new GameRun()) {
                // Debug: lamps to 70 (row 16), town level 2 (row 18), so a second shop trader qualifies.
                string debug = DEBUG_ROW + string.Concat(System.Linq.Enumerable.Repeat("key down;frames 1;", 16)) + string.Concat(System.Linq.Enumerable.Repeat("key right;frames 1;", 6))
                        + "key down;frames 1;key down;frames 1;key right;frames 1;key soft2;frames 5;";
                // The shop's details, then its ﾃﾅﾝﾄ再募集 button; an applicant comes again after a while.
                string output = run.Run(TO_GAME + debug + PICK_TRADER + "tap 120 80;frames 2;tap 150 290;frames 3;screen;tap 47 253;frames 5;screen;"
                        + "frames 300;tap 110 80;frames 20;screen", debug: true);
                string[] s = output.Split("form ");
                Assert.Contains("ﾃﾅﾝﾄ再募集", s[1]);
                Assert.StartsWith("GameForm", s[2]);
                Assert.Contains("text 157,37 20", s[2]);
                Assert.Contains("業者の選択", s[3]);
            }
        }

        [Fact]
        public void CustomerListOpensTheCustomersInfo() {
            using (GameRun run = new GameRun()) {
                // お客一覧, its next page (children have none yet), its first customer.
                string output = run.Run(TO_GAME + INFO_TAB + "tap 57 73;frames 2;key select;frames 10;key right;frames 3;tap 60 125;frames 2;key select;frames 10;screen");
                Assert.Contains("text 10,60 お客さん情報", output);
                Assert.Contains("text 52,79 ブリリン君", output);
                Assert.Contains("text 163,79 学生", output);
                Assert.Contains("ブリリン君の予定", output);
            }
        }

        [Fact]
        public void LevelUpItemStopsAtTheCapWhichLampsUnlock() {
            using (GameRun run = new GameRun()) {
                // Debug row 11 gives every item; the item box, 花束 chosen and used on ブリリン君 (the
                // customer list's second page) ten times: nine level-ups, then the cap's dialog.
                string items = DEBUG_ROW + string.Concat(System.Linq.Enumerable.Repeat("key down;frames 1;", 11)) + "key select;frames 2;key soft2;frames 5;"
                        + "tap 12 175;frames 20;key select;frames 10;tap 80 90;frames 2;key select;frames 3;";
                const string GIVE = "tap 118 300;frames 10;key right;frames 3;tap 60 125;frames 2;key select;frames 10;";
                string given = string.Concat(System.Linq.Enumerable.Repeat(GIVE + "key select;frames 20;key select;frames 20;key select;frames 20;", 9));
                // The unlock answered (10 lamps), its event closed, then 花束 again on the list.
                string output = run.Run(TO_GAME + items + given + GIVE + "screen;key select;frames 40;screen;key select;frames 20;key select;frames 10;screen", debug: true);
                string[] s = output.Split("form ");
                Assert.Contains("text 115,102 レベルの上限をアップします", s[1]);
                Assert.Contains("text 115,118 Lv10 → Lv20", s[1]);
                Assert.Contains("text 173,17 0", s[2]);
                Assert.Contains("レベルの上限が上がりました！", s[2]);
                Assert.Contains("ブリリン君がLv11になりました！", s[3]);
            }
        }

        [Fact]
        public void AffinityListShowsEachPairAndItsEffect() {
            using (GameRun run = new GameRun()) {
                // Build mode with the shop (catalogue, shop tab's first facility), then its affinity shortcut.
                string output = run.Run(TO_GAME + "tap 220 340;frames 10;key select;frames 45;tap 140 38;frames 3;key select;frames 45;tap 64 277;frames 3;screen");
                Assert.Contains("text 10,15 売店の相性", output);
                Assert.Contains("text 16,86 品質  +10%", output);
                Assert.Contains("text 124,86 ベンチ", output);
                Assert.Contains("text 16,154 集客  <co=ff0000>-10%</co>", output);
                Assert.Contains("text 124,154 そば屋", output);
            }
        }

        [Fact]
        public void AddAreaMovesTheCameraThenAsksForThePlace() {
            using (GameRun run = new GameRun()) {
                // Debug row 21 opens every menu; the build tab's 増築.
                string output = run.Run(TO_GAME + DEBUG_ROW + string.Concat(System.Linq.Enumerable.Repeat("key down;frames 1;", 21)) + "key select;frames 2;key soft2;frames 5;"
                        + "key soft2;frames 5;tap 16 64;frames 3;tap 57 145;frames 2;key select;frames 3;screen;frames 30;screen", debug: true);
                string[] s = output.Split("form ");
                Assert.StartsWith("SubForm", s[1]);
                Assert.DoesNotContain("text 10,60", s[1]);
                Assert.StartsWith("GameForm", s[2]);
                Assert.Contains("text 10,312 場所を選んでください", s[2]);
            }
        }

        [Fact]
        public void CaptureShutterTakesThePictureAndBackEndsIt() {
            using (GameRun run = new GameRun()) {
                // Item tab, shop, coin shop, its share item (capture mode); the shutter; capture mode again, 戻る.
                const string CAPTURE = "tap 12 175;frames 20;tap 57 109;frames 5;key select;frames 5;tap 160 130;frames 3;key select;frames 5;tap 40 110;frames 2;key select;frames 5;";
                string output = run.Run(TO_GAME + CAPTURE + "screen;tap 120 346;frames 3;screen;" + CAPTURE + "key soft2;frames 3;screen");
                string[] s = output.Split("form ");
                Assert.Contains("text 132,346 撮影", s[1]);
                Assert.Contains("capture share", s[1]);
                Assert.Contains("text 218,344 ﾒﾆｭｰ", s[2]);
                Assert.DoesNotContain("撮影", s[2]);
                Assert.Contains("text 218,344 ﾒﾆｭｰ", s[3]);
                Assert.Equal(1, output.Split("capture share").Length - 1);
            }
        }
    }
}
