using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Game.Tests {
    /// <summary>Building, track, demolition, moving and expansion; the pad and the build-mode shortcuts.</summary>
    public class BuildTests {
        // A new game on the first map, at the station (cursor on a free floor cell, 3000 money).
        const string START = "frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 100";
        // Main menu and its build item (the catalogue).
        const string CATALOGUE = START + ";tap 220 340;frames 10;key select;frames 45";
        // The shop tab's first facility (売店, 20 money) in build mode.
        const string SHOP = CATALOGUE + ";tap 140 38;frames 3;key select;frames 45";
        // The pad's debug key, then the debug menu's money row.
        const string DEBUG_MONEY = ";tap 20 318;frames 3;key down;key down;key down;key down;key down;key down;key down"
            + ";key down;key down;key down;key down;key down;key down;key down";

        // The debug menu (GAME_DEBUG) opens every menu, so the expansion items can be chosen.
        const string MENUS = START + ";tap 20 318;frames 3" + DOWN7 + DOWN7 + DOWN7 + ";key select;frames 2";
        const string DOWN7 = ";key down;key down;key down;key down;key down;key down;key down";
        // The main menu's 増築 item; the first addable area's expand screen.
        const string ADD = ";tap 220 340;frames 10;tap 57 145;frames 2;key select;frames 60;key select;frames 5";

        // Money (lngs[0]) of save slot 0.
        static long SavedMoney(GameRun run) {
            byte[] b = File.ReadAllBytes(Path.Combine(run.saveDir_, "rs0", "1.dat"));
            int ints = BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(4));
            return BinaryPrimitives.ReadInt64BigEndian(b.AsSpan(12 + ints * 4));
        }

        [Fact]
        public void BuildPaysItsPriceRefusesAnOccupiedCellAndCancelsToTheCatalogue() {
            using (GameRun run = new GameRun()) {
                // Then the main menu's 収支報告, its 今年 page.
                string o = run.Run(SHOP + ";screen;key select;frames 3;key select;frames 3;screen;key soft2;frames 3;screen"
                    + ";key soft2;frames 5;key soft2;frames 5;tap 16 208;frames 3;tap 57 181;frames 2;key select;frames 5;key right;frames 3;screen");
                string[] s = o.Split("\nform ");
                Assert.Contains("text 10,288 建てる場所を選んでください", s[s.Length - 4]);
                Assert.Contains("ここには建てられません", s[s.Length - 3]);
                Assert.Contains("text 10,12 建築", s[s.Length - 2]);
                // The top bar's money, shifted up on the catalogue.
                Assert.Contains("text 143,2 2,980万", s[s.Length - 2]);
                // The year's books have the price in the 建設 row.
                Assert.Contains("text 17,84 今年", s[s.Length - 1]);
                Assert.Contains("text 225,165 20万", s[s.Length - 1]);
            }
        }

        [Fact]
        public void InSpringTheSaleHalvesTheBuildPrice() {
            using (GameRun run = new GameRun()) {
                // Debug row 20 sets the month to March: spring, the facilities' sale.
                string o = run.Run(START + ";key 0;frames 2" + string.Concat(System.Linq.Enumerable.Repeat(";key down", 20))
                    + ";key right;key right;frames 2;key soft2;frames 3" + SHOP.Substring(START.Length) + ";key select;frames 3;key soft2;frames 3;screen", debug: true);
                Assert.Contains("text 55,253 春の 50%OFF セール中!", o);
                Assert.Contains("text 24,95 10万", o);
                Assert.Contains("text 143,2 2,990万", o);
            }
        }

        // The frame of the building of a model at a cell, from the map in save slot 0 (-1: none there).
        static int SavedFrame(GameRun run, int model, int floor, int x, int y) {
            byte[] b = File.ReadAllBytes(Path.Combine(run.saveDir_, "rs0", "1.dat"));
            for (int i = 0; i + 20 <= b.Length; i++) {
                if (BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(i)) == model && BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(i + 4)) == floor
                    && BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(i + 8)) == x && BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(i + 12)) == y) {
                    return BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(i + 16));
                }
            }
            return -1;
        }

        [Fact]
        public void DirectionButtonTurnsTheBuildingBeforeItIsBuilt() {
            using (GameRun run = new GameRun()) {
                // The 方向 button once, build at the cursor's cell (6,6) of the ground floor, done (saves).
                string o = run.Run(SHOP + ";screen;tap 210 62;frames 3;key select;frames 3;key soft1;frames 3");
                Assert.Contains("text 223,62 方向", o);
                Assert.Equal(1, SavedFrame(run, 20, 3, 6, 6));
                // The map's own shop keeps direction 0.
                Assert.Equal(0, SavedFrame(run, 20, 3, 5, 5));
            }
        }

        [Fact]
        public void BuildWithTooLittleMoneyIsPaidWithCoins() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(START + DEBUG_MONEY + ";key left;frames 2;screen;key down;key right;key soft2;frames 3"
                    + SHOP.Substring(START.Length) + ";key select;frames 3;screen;key select;frames 3;key select;frames 3;screen", debug: true);
                Assert.Contains("text 21,318 debug", o);
                Assert.Contains("text 130,174 ← -7,000 →", o);
                Assert.Contains("text 115,54 お金が足りません", o);
                Assert.Contains("コイン2枚で建てますか？", o);
                Assert.Contains("text 223,37 8", o);
                // Paid with coins: the cell is taken.
                Assert.Contains("ここには建てられません", o.Substring(o.LastIndexOf("form GameForm")));
            }
        }

        [Fact]
        public void TrackIsLaidFromTheMarkedStartForItsCost() {
            using (GameRun run = new GameRun()) {
                // The floor item; a tap sets the start (the view centres on it), a tap four cells up-left the end.
                string o = run.Run(CATALOGUE + ";tap 170 75;frames 2;key select;frames 45"
                    + ";tap 60 120;frames 3;key select;frames 3;screen;tap 56 128;frames 3;key select;frames 3;key soft1;frames 3");
                Assert.Contains("どこまで敷きますか?", o);
                Assert.Equal(2996, SavedMoney(run));
            }
        }

        [Fact]
        public void DemolitionRemovesAShopButNotTheTicketGate() {
            using (GameRun run = new GameRun()) {
                // A tap puts the cursor on the cell and centres the view on it: the shop (5,5), the gate (6,4).
                string o = run.Run(CATALOGUE + ";key select;frames 3;tap 110 80;frames 3;key select;frames 3"
                    + ";tap 180 170;frames 3;key select;frames 3;key soft2;frames 3;tap 50 170;frames 3;screen;tap 120 170;frames 3;screen");
                string[] s = o.Split("\nform ");
                Assert.DoesNotContain("text 8,287", s[s.Length - 2]);
                Assert.Contains("text 8,287 改札", s[s.Length - 1]);
            }
        }

        [Fact]
        public void StairBuildModeChecksTheCellsByTheMapEdge() {
            using (GameRun run = new GameRun()) {
                // Debug row 9 finds every chip; the 通路 tab's 階段 in build mode. The cursor's cells lie one row
                // above the ground floor's lower edge, so the cell two behind the stair is off the map.
                string o = run.Run(START + ";tap 20 318;frames 3" + DOWN7 + ";key down;key down;key select;frames 2;key soft2;frames 3"
                    + ";tap 220 340;frames 10;key select;frames 45;tap 60 190;frames 3;key select;frames 45;screen", debug: true);
                Assert.Contains("text 10,288 建てる場所を選んでください", o);
                Assert.DoesNotContain("Exception", o);
            }
        }

        [Fact]
        public void MoveTakesABuildingToAFreeCell() {
            using (GameRun run = new GameRun()) {
                // The shop's info (a tap on it), its move button, a cell left-down, back to the old cell, then the new one.
                string o = run.Run(START + ";tap 110 80;frames 3;screen;tap 115 290;frames 3"
                    + ";hold left 4;hold down 2;key select;frames 3;hold right 4;hold up 2;key select;frames 3;screen"
                    + ";hold left 4;hold down 2;key select;frames 3;screen");
                string[] s = o.Split("form GameForm");
                Assert.Contains("text 127,291 移動", s[1]);
                Assert.DoesNotContain("売店", s[2]);
                Assert.Contains("text 8,287 売店", s[3]);
            }
        }

        // The main menu's 駅の拡張; taps to the 1F's hidden strip (the view follows each), the last one on the same cell chooses it.
        const string EXPAND_1F = "tap 220 340;frames 10;tap 57 109;frames 2;key select;frames 45;key select;frames 3"
            + ";tap 230 180;frames 12;tap 230 180;frames 12;tap 230 180;frames 12;tap 120 180;frames 5";

        [Fact]
        public void ExpandingAHiddenAreaPaysItsCost() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(MENUS + ";key soft2;frames 3;" + EXPAND_1F + ";screen;key select;frames 5;screen", debug: true);
                string[] s = o.Split("\nform ");
                Assert.Contains("text 115,54 フロアを拡張します", s[s.Length - 2]);
                Assert.Contains("text 143,22 2,950万", s[s.Length - 1]);
            }
        }

        [Fact]
        public void HiddenAreaBesideAPlatformExtendsThePlatform() {
            using (GameRun run = new GameRun()) {
                // B1 shown and the ground hidden (floor buttons), taps toward the hidden strip right of the
                // B1 platform (12,3); the last tap on the same cell chooses it.
                string o = run.Run(MENUS + ";key soft2;frames 3;tap 220 340;frames 10;tap 57 109;frames 2;key select;frames 45;key select;frames 3"
                    + ";tap 210 104;frames 3;tap 210 83;frames 3;tap 230 200;frames 12;tap 230 200;frames 12;tap 150 225;frames 12"
                    + ";tap 120 225;frames 5;screen;key select;frames 5;screen", debug: true);
                string[] s = o.Split("\nform ");
                Assert.Contains("text 115,54 ホームを拡張します", s[s.Length - 2]);
                Assert.Contains("text 143,22 2,950万", s[s.Length - 1]);
                // The debug line names the cursor's cell: now platform.
                Assert.Contains("(12, 3), 316, ホーム", s[s.Length - 1]);
            }
        }

        [Fact]
        public void AddedFloorIsFinishedAtOnceForCoins() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(MENUS + ";key up;key up;key up;key up;key up;key up;key right;key soft2;frames 3" + ADD
                    + ";key right;frames 2;key select;frames 5;screen;key select;frames 50;key select;frames 5"
                    + ";screen;key select;frames 5;key select;frames 5;screen", debug: true);
                string[] s = o.Split("\nform ");
                Assert.Contains("text 115,54 フロアを追加します", s[s.Length - 3]);
                Assert.Contains("text 115,54 工事をすぐに終わらせますか？", s[s.Length - 2]);
                Assert.DoesNotContain("工事をすぐに", s[s.Length - 1]);
                // 10 coins less the 5 of the speed-up.
                Assert.Contains("text 223,37 5", s[s.Length - 1]);
            }
        }

        [Fact]
        public void AddedPlatformTurnsAndWarnsWhenItsStairsMissTheGroundFloorPlatform() {
            using (GameRun run = new GameRun()) {
                // The 1F's hidden strip expanded and given a platform (the station's end: it faces back); then B1's
                // first area, with land below it, faces the other way until it is turned; the turned platform is built.
                string o = run.Run(MENUS + ";key soft2;frames 3;" + EXPAND_1F + ";key select;frames 5" + ADD + ";key select;frames 5;key select;frames 3;key select;frames 5"
                    + ADD + ";key select;frames 5;screen;key right;frames 3;screen;key select;frames 3;screen;key select;frames 5"
                    + ";tap 120 250;frames 3;tap 120 280;frames 3;screen", debug: true);
                string[] s = o.Split("\nform ");
                Assert.Contains("text 10,312 この向きは1Fと階段がつながりません…", s[s.Length - 4]);
                Assert.DoesNotContain("階段がつながりません", s[s.Length - 3]);
                Assert.Contains("text 115,54 ホームを追加します", s[s.Length - 2]);
                // Turned, the platform lies on the area's upper row.
                Assert.Contains("(2, 5), 338, ホーム", s[s.Length - 1]);
            }
        }

        [Fact]
        public void ItemIsUsedOnTheChosenFacilityOnly() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(MENUS + ";key soft2;frames 3;tap 220 340;frames 10;key down;frames 2;key down;frames 2;key select;frames 50"
                    + ";tap 94 139;frames 2;tap 118 300;frames 5;screen;key select;frames 3;screen"
                    + ";tap 110 80;frames 3;key select;frames 3;screen", debug: true);
                string[] s = o.Split("\nform ");
                Assert.Contains("text 10,312 在庫∞にする施設をタッチしてください", s[s.Length - 3]);
                Assert.Contains("text 10,312 この施設には使えません", s[s.Length - 2]);
                Assert.Contains("text 8,287 売店", s[s.Length - 1]);
            }
        }

        [Fact]
        public void ShortcutsOpenDetailAndAffinityAndBuild() {
            using (GameRun run = new GameRun()) {
                // 相性, 詳細 and 決定 side by side, each tapped at its middle.
                string o = run.Run(SHOP + ";tap 120 277;frames 3;screen;key soft2;frames 3;tap 64 277;frames 3;screen;key soft2;frames 3"
                    + ";tap 175 277;frames 3;key soft1;frames 3");
                Assert.Contains("施設の情報", o);
                Assert.Contains("売店の相性", o);
                Assert.Equal(2980, SavedMoney(run));
            }
        }

        [Fact]
        public void PadSoftKeysAreDrawnAndPressTheirKeys() {
            using (GameRun run = new GameRun()) {
                string o = run.Run("frames 700;screen;tap 220 340;frames 3;screen");
                Assert.Contains("text 30,344 ｻｲﾄ", o);
                Assert.Contains("touch 193,316,63,57 4194304", o);
                Assert.Contains("ゲームを終了します", o);
            }
        }

        [Fact]
        public void PadSkipKeyHeldRunsTheDayOn() {
            using (GameRun run = new GameRun()) {
                // Without skip the first day's paper comes long after these 40 frames.
                string o = run.Run(START + ";press 218 318 40;frames 2;screen", debug: true);
                Assert.Contains("はこにわ通信", o);
            }
        }

        [Fact]
        public void PadHideKeyHidesTheDebugRowAndSlowKeyHeldRunsAFrameASecond() {
            using (GameRun run = new GameRun()) {
                // hide, then a tap on the hidden row's area shows it again; slow held for 20 frames
                Stopwatch watch = Stopwatch.StartNew();
                string o = run.Run(START + ";tap 218 303;frames 2;screen;tap 220 310;frames 2;screen;press 173 318 20", debug: true);
                watch.Stop();
                string[] s = o.Split("form ");
                Assert.DoesNotContain("slow", s[1]);
                Assert.Contains("text 173,318 slow", s[2]);
                Assert.True(watch.Elapsed.TotalSeconds >= 20, watch.Elapsed.ToString());
            }
        }

        [Fact]
        public void HoldingTheSiteKeyOnTheTitleShowsTheDiagnosticForm() {
            using (GameRun run = new GameRun()) {
                string o = run.Run("frames 700;press 10 340 700;frames 2;screen;tap 120 180;frames 3;screen");
                string[] s = ("\n" + o).Split("\nform ");
                Assert.StartsWith("SpForm", s[1]);
                Assert.Contains("system data ok", s[1]);
                // Its right soft label is null: no right key.
                Assert.DoesNotContain(" 4194304", s[1]);
                Assert.StartsWith("TitleForm", s[2]);
            }
        }
    }
}
