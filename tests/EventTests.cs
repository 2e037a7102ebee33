using Xunit;

namespace Game.Tests {
    /// <summary>Mail, events, talks, news, tutorial, popups, season events and the daily mission, run as a player would.</summary>
    public class EventTests {
        const string START = GameRun.NEW_GAME;
        // Debug menu (GAME_DEBUG=1, key 0) row 76 全メール受信: every mail arrives.
        const string ALL_MAILS = "key 0;frames 3;key up;key up;key up;key up;key up;key up;key select;frames 5;";
        // The game screen's mail icon, then past the mail box's first-time help.
        // Debug rows 21 全メニュー解放 (the mission menu 24 opens no other way) and 28 ミッション条件値 1 (every
        // mission's target is 1), then the main menu's アイテム tab, whose lower panel holds the daily mission; a long
        // press on its 挑戦する button (key bit 25) starts it.
        const string MISSION = "key 0;frames 3;" + DOWN21 + "key select;key down;key down;key down;key down;key down;key down;key down;key right;key soft2;frames 5;"
            + "tap 12 175;frames 10;screen;press 120 296 35;frames 5;key soft2;frames 10;";
        const string DOWN21 = "key down;key down;key down;key down;key down;key down;key down;key down;key down;key down;key down;"
            + "key down;key down;key down;key down;key down;key down;key down;key down;key down;key down;";
        const string MAIL_BOX = "tap 216 76;frames 45;key select;frames 5;";

        static string Screen(string output, int n) {
            string[] parts = output.Split("form ");
            return n < parts.Length ? parts[n] : string.Empty;
        }

        [Fact]
        public void PopupsShowOnTheGameScreenAndGo() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(START + ALL_MAILS + "screen;frames 190;screen", debug: true);
                Assert.Contains("text 28,264 お便りが届きました", Screen(o, 1));
                Assert.Contains("ニュースが届きました", Screen(o, 1));
                Assert.DoesNotContain("が届きました", Screen(o, 2));
            }
        }

        [Fact]
        public void PresentMailGivesItsItemOnce() {
            using (GameRun run = new GameRun()) {
                // The present (row 2) gives an item through the get event; the mail goes.
                string o = run.Run(START + ALL_MAILS + MAIL_BOX + "screen;tap 100 109;frames 3;key select;frames 45;key select;frames 5;screen;frames 40;key select;frames 5;screen", debug: true);
                Assert.Contains("text 10,12 メール 6通", Screen(o, 1));
                Assert.Contains("text 96,109 プレゼント", Screen(o, 1));
                Assert.Contains("アイテム「おこづかい」を手に入れました", Screen(o, 2));
                Assert.Contains("text 10,12 メール 5通", Screen(o, 3));
                Assert.DoesNotContain("プレゼント", Screen(o, 3));
            }
        }

        [Fact]
        public void FloorMailAddsTheFirstOpenableFloorAndKeepsTheNewspapers() {
            using (GameRun run = new GameRun()) {
                // 駅の増築's 階を増やす: the list starts on 地下2 (B2, beside the open B1); 決定, 決定, 増築, 決定.
                string o = run.Run(START + ALL_MAILS + MAIL_BOX + "tap 100 175;frames 3;key select;frames 30;tap 140 210;frames 3;key select;frames 10;screen;"
                    + "key select;frames 5;key select;frames 5;tap 172 149;frames 3;key select;frames 5;key select;frames 105;key select;frames 10;screen;"
                    + "tap 216 76;frames 10;screen", debug: true);
                Assert.Contains("text 118,210 地下2", Screen(o, 1));
                Assert.Contains("text 143,22 1,900万", Screen(o, 2));
                // B2's floor button beside those of 1F and B1.
                Assert.Contains("touch 210,125,30,14 1507329", Screen(o, 2));
                // Only the floor mail goes.
                Assert.Contains("text 10,12 メール 5通", Screen(o, 3));
                Assert.Contains("text 96,131 ひかり新聞", Screen(o, 3));
                Assert.DoesNotContain("駅の増築", Screen(o, 3));
            }
        }

        [Fact]
        public void TownDevelopmentMailOfTheDebugRowShowsTheDevelopmentResult() {
            using (GameRun run = new GameRun()) {
                // Debug row 79 周辺開発完了ﾒｰﾙ受信: mail 16 for the town development, opened from the mail box.
                string o = run.Run(START + "key 0;frames 3;key up;key up;key up;key select;frames 5;" + MAIL_BOX
                    + "screen;tap 100 87;frames 3;key select;frames 60;key select;frames 10;key select;frames 10;screen", debug: true);
                Assert.Contains("text 96,65 周辺開発完了", Screen(o, 1));
                Assert.Contains("周辺への投資完了!!", Screen(o, 2));
                Assert.Contains("text 165,200 1,500人", Screen(o, 2));
            }
        }

        [Fact]
        public void NewsMailOpensTheNewsAndIsDeleted() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(START + ALL_MAILS + MAIL_BOX + "tap 100 131;frames 3;key select;frames 5;screen;tap 67 253;frames 5;key right;frames 2;key select;frames 5;screen;"
                    + "key soft2;frames 5;tap 216 76;frames 10;screen", debug: true);
                Assert.Contains("text 10,12 はこにわ通信 1 / 1", Screen(o, 1));
                Assert.Contains("text 118,83 ひかり新聞", Screen(o, 1));
                Assert.Contains("に新しい駅ができました！", Screen(o, 1));
                Assert.Contains("text 10,12 メール 5通", Screen(o, 2));
                Assert.DoesNotContain("はこにわ通信", Screen(o, 2));
                // The mail box's help shows only the first time.
                Assert.Contains("text 10,12 メール 5通", Screen(o, 3));
                Assert.DoesNotContain("届いたメールはここで読めます。", Screen(o, 3));
            }
        }

        [Fact]
        public void TalkShowsItsLinesInTurn() {
            using (GameRun run = new GameRun()) {
                // Debug menu row 52 会話: talk 0.
                string o = run.Run(START + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key down;", 52))
                    + "key select;frames 30;screen;key select;frames 30;key select;frames 30;screen;key select;frames 30;key select;frames 5;screen", debug: true);
                Assert.Contains("text 10,284 こんにちは！", Screen(o, 1));
                Assert.Contains("text 10,284 この駅、気に入ってるよ。", Screen(o, 2));
                Assert.StartsWith("DebugForm", Screen(o, 3));
            }
        }
    
        [Fact]
        public void TutorialLeadsThroughItsMenusAndEnds() {
            using (GameRun run = new GameRun()) {
                // The greeting for 600 frames; then 建設 (opened from the first menu), then アイテム.
                string o = run.Run(START + "screen;frames 600;screen;tap 12 79;frames 10;key select;frames 95;key select;frames 5;key soft2;frames 10;screen;"
                    + "tap 12 175;frames 10;key select;frames 45;key select;frames 5;key soft2;frames 5;key soft2;frames 5;screen");
                Assert.Contains("text 225,289 駅長さん、ようこそ！", Screen(o, 1));
                Assert.Contains("text 225,289 「建設」メニューから床を建ててみましょう。", Screen(o, 2));
                Assert.Contains("text 8,69 1", Screen(o, 2));
                Assert.Contains("text 225,289 「アイテム」メニューを開いてみましょう。", Screen(o, 3));
                Assert.StartsWith("GameForm", Screen(o, 4));
                Assert.DoesNotContain("text 225,289", Screen(o, 4));
            }
        }
    
        [Fact]
        public void DailyMissionStartsSuspendsAndResumes() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(START + MISSION + "screen;tap 233 293;frames 5;screen;key left;key select;frames 5;screen;"
                    + "tap 12 175;frames 10;screen;tap 120 296;frames 5;key soft2;frames 10;screen", debug: true);
                Assert.Contains("text 122,296 挑戦する", Screen(o, 1));
                Assert.Contains("text 219,301 0/1", Screen(o, 2));
                Assert.Contains("今日のミッションを中断しますか？", Screen(o, 3));
                Assert.DoesNotContain("0/1", Screen(o, 4));
                Assert.Contains("text 122,296 再開する", Screen(o, 5));
                Assert.Contains("text 219,301 0/1", Screen(o, 6));
            }
        }

        [Fact]
        public void DailyMissionCompletesWithItsReward() {
            using (GameRun run = new GameRun()) {
                // The target (customers, facilities or sales by the real date) is reached as the station runs.
                string o = run.Run(START + MISSION + string.Concat(System.Linq.Enumerable.Repeat("frames 150;screen;", 11)), debug: true);
                Assert.Contains("text 10,312 ミッション達成！ <pic=", o);
            }
        }
    
        [Fact]
        public void SeasonEventSelectChecksAndPaysTheCost() {
            using (GameRun run = new GameRun()) {
                // Debug row 32 opens the winter's events: クリスマス (100 lamps, too many) and 初詣 (5万).
                string rows = string.Concat(System.Linq.Enumerable.Repeat("key down;", 32));
                string o = run.Run(START + "key 0;frames 3;" + rows + "key select;frames 10;screen;tap 100 120;key select;frames 3;tap 140 254;frames 5;screen;"
                    + "key soft2;frames 2;key select;tap 100 160;key select;frames 3;tap 140 254;frames 45;screen;key select;frames 5;"
                    + string.Concat(System.Linq.Enumerable.Repeat("key up;", 18)) + "screen", debug: true);
                Assert.Contains("text 81,110 クリスマス", Screen(o, 1));
                Assert.Contains("text 81,148 初詣", Screen(o, 1));
                Assert.Contains("text 115,62 ポイントが足りません", Screen(o, 2));
                Assert.Contains("text 118,189 季節イベントを1つ予約しました！", Screen(o, 3));
                Assert.Contains("text 130,20 ← 2,995 →", Screen(o, 4));
            }
        }

        [Fact]
        public void SeasonEventSelectChecksTheEventsCostTogether() {
            using (GameRun run = new GameRun()) {
                // Debug rows 16 (points to 160), 20 (month to 3, spring), 29 (every season event found) and 32: 花見まつり
                // (100) and 新生活フェア (150) are each affordable, both together are not.
                string o = run.Run(START + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key down;", 16))
                    + string.Concat(System.Linq.Enumerable.Repeat("key right;", 15)) + "key down;key down;key down;key down;key right;key right;"
                    + string.Concat(System.Linq.Enumerable.Repeat("key down;", 9)) + "key select;frames 2;key down;key down;key down;key select;frames 10;"
                    + "tap 100 120;key select;tap 100 160;key select;frames 3;tap 140 254;frames 5;screen", debug: true);
                Assert.Contains("text 81,148 新生活フェア", Screen(o, 1));
                Assert.Contains("text 115,62 ポイントが足りません", Screen(o, 1));
                Assert.DoesNotContain("予約しました", o);
            }
        }
    
        [Fact]
        public void FoundChipAndCarShowTheNewBuildingAndNewTrainScreens() {
            using (GameRun run = new GameRun()) {
                // Debug rows 67 施設発見 (chip 172, not found yet) and 68 電車発見 (car 0, found at the start) run the found
                // scripts {29, id} and {28, id}: the new building screen (kind 9) says 新発見, the new train screen (kind 10) 追加!.
                string o = run.Run(START + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key up;", 15))
                    + "key left;key select;frames 45;screen;key select;frames 5;key down;key select;frames 45;screen;key select;frames 5;screen", debug: true);
                Assert.Contains("text 10,12 ゲット", Screen(o, 1));
                Assert.Contains("text 119,39 新発見", Screen(o, 1));
                Assert.Contains("text 118,180 「記念塔」を建てられるようになりました\n", Screen(o, 1));
                Assert.Contains("text 119,39 追加!", Screen(o, 2));
                Assert.Contains("text 118,189 車両「ひかり1000形」を手に入れました！", Screen(o, 2));
                Assert.StartsWith("DebugForm", Screen(o, 3));
                Assert.DoesNotContain("Exception", o);
            }
        }
    
        [Fact]
        public void CustomerReachingLevelFiveMakesTheNews() {
            using (GameRun run = new GameRun()) {
                // Customers gain levels as they ride; the first to reach 5 runs its character event {15, 2}.
                string o = run.Run(START + string.Concat(System.Linq.Enumerable.Repeat("frames 150;screen;", 16)));
                Assert.Contains("はこにわ通信 1 / 1", o);
                Assert.Contains("text 118,83 ひかり新聞", o);
                Assert.Contains("この駅の常連に", o);
            }
        }
    
        [Fact]
        public void RemovalRequestEventPaysAndTheLevelUpSampleCloses() {
            using (GameRun run = new GameRun()) {
                // Debug row 51 shows event message 4 (removal request, event kind 4), then message 6 (the sample facility わんわんパーク's level-up to Lv2, kind 7).
                string down = string.Concat(System.Linq.Enumerable.Repeat("key down;", 37));
                string o = run.Run(START + "key 0;frames 3;" + DOWN21 + down.Substring(0, 30 * 9) + "key right;key right;key right;key right;key select;frames 45;screen;key select;frames 5;"
                    + down.Replace("down", "up") + "screen;" + down + "key right;key right;key select;frames 60;screen;key select;frames 5;screen", debug: true);
                Assert.Contains("text 10,12 撤去依頼", Screen(o, 1));
                Assert.Contains("text 118,162 費用: 100", Screen(o, 1));
                Assert.Contains("text 130,20 ← 2,900 →", Screen(o, 2));
                Assert.Contains("わんわんパークがLv2になりました！", Screen(o, 3));
                Assert.StartsWith("DebugForm", Screen(o, 4));
                Assert.DoesNotContain("Exception", o);
            }
        }

        [Fact]
        public void DebugEventBrowserSamplesShowTheirKinds() {
            using (GameRun run = new GameRun()) {
                // Debug row 51 gives messages 14 and 16 sample characters: character 2 (kind 2, new customer) and
                // character 1 named フリーター (kind 3, present).
                string rights = string.Concat(System.Linq.Enumerable.Repeat("key right;", 14));
                string o = run.Run(START + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key up;", 31)) + rights
                    + "key select;frames 45;screen;key select;frames 5;key right;key right;key select;frames 45;screen", debug: true);
                Assert.Contains("text 10,12 新しいお客さん", Screen(o, 1));
                Assert.Contains("text 118,189 カッパが来てくれました！", Screen(o, 1));
                Assert.Contains("text 10,12 プレゼント", Screen(o, 2));
                Assert.Contains("text 118,180 フリーターからプレゼントをもらいました", Screen(o, 2));
            }
        }

        [Fact]
        public void ScriptedEventScreensGetTheirCharacter() {
            using (GameRun run = new GameRun()) {
                // Debug row 38 runs character event table 0's levels for character 11: level 30 is event 140, a present
                // (event kind 3) from that customer; then row 27 runs event 3 (kind 2: customer 1 comes), the event a new
                // platform's floor brings. Both screens draw the character their script names.
                string o = run.Run(START + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key down;", 38))
                    + "key select;frames 45;screen;key select;frames 45;screen;key select;frames 45;key select;frames 45;key select;frames 5;"
                    + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key down;", 27)) + "key right;key right;key select;frames 45;screen", debug: true);
                Assert.Contains("text 10,12 プレゼント", Screen(o, 1));
                Assert.Contains("text 118,180 鉄道ファンからプレゼントをもらいました", Screen(o, 1));
                Assert.Contains("アイテム「おこづかい」を手に入れました", Screen(o, 2));
                Assert.Contains("text 10,12 お客さん", Screen(o, 3));
                Assert.Contains("text 118,189 新しいお客さんが来るようになりました！", Screen(o, 3));
                Assert.DoesNotContain("Exception", o);
            }
        }

        [Fact]
        public void ReservedSeasonEventRunsInItsMonthAndReportsAfterTheMonthlyReport() {
            using (GameRun run = new GameRun()) {
                // Debug rows 29 (every season event found) and 20 (month to 7, summer), then row 32's select reserves
                // 花火大会 (August, 5万). The skip key (6) runs July and August: August's monthly report, then the
                // autumn select over the results; the select closes by itself.
                string o = run.Run(START + "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key down;", 29)) + "key select;frames 2;"
                    + string.Concat(System.Linq.Enumerable.Repeat("key up;", 9)) + string.Concat(System.Linq.Enumerable.Repeat("key right;", 6))
                    + string.Concat(System.Linq.Enumerable.Repeat("key down;", 12)) + "key select;frames 10;tap 100 160;key select;frames 3;tap 140 254;frames 45;"
                    + "key select;frames 5;key soft2;frames 5;" + string.Concat(System.Linq.Enumerable.Repeat("hold 6 40;screen;", 40)) + "frames 450;screen", debug: true);
                string[] s = ("\n" + o).Split("\nform ");
                int first = System.Array.FindIndex(s, x => x.StartsWith("SubForm"));
                Assert.True(first > 0);
                Assert.Contains("8月の報告", string.Concat(s[..first]));
                Assert.Contains("text 81,125 紅葉まつり", s[first]);
                Assert.Contains("花火大会開催のおかげで…", s[s.Length - 1]);
                Assert.Contains("人ご乗車！", s[s.Length - 1]);
                Assert.DoesNotContain("紅葉まつり", s[s.Length - 1]);
            }
        }
    }
}
