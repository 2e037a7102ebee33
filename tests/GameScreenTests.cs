using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using data;
using game;
using java.io;
using main;
using Xunit;

namespace Game.Tests {
    /// <summary>The game screen and the passing of time, run as a player would.</summary>
    public class GameScreenTests {
        const string START = GameRun.NEW_GAME;

        [Fact]
        public void MapViewShowsTheTopBarScrollsShowsFloorsAndOpensTheMiniMenu() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(START + "screen;"
                    // the floor buttons show the floor below and hide 1F, showing B1's stairs under 150,80; 1F back
                    + "tap 225 111;frames 2;tap 235 90;frames 2;tap 150 80;frames 2;screen;tap 235 90;frames 2;"
                    // keys to the view's top left corner, then two drags of 180 bring the gate to 120,260
                    + "hold left 50;hold up 50;drag 200 200 20 200;drag 200 200 20 200;tap 120 260;frames 2;screen;"
                    + "tap 12 70;frames 5;screen");
                string[] screens = output.Split("form ");
                Assert.Matches(@"text \d+,1 7:\d\d\n", screens[1]);
                Assert.Contains("text 134,11 0人", screens[1]);
                Assert.Contains("text 174,4 1\n", screens[1]);
                Assert.Contains("text 143,22 3,000万", screens[1]);
                Assert.Contains("text 157,37 10\n", screens[1]);
                Assert.Contains("text 8,287 階段", screens[2]);
                Assert.Contains("text 8,287 改札", screens[3]);
                Assert.StartsWith("SubForm", screens[4]);
                Assert.Contains("建設", screens[4]);
            }
        }

        [Fact]
        public void APinchZoomsTheMapWithinTheScaleLimits() {
            using (GameRun run = new GameRun()) {
                // the debug readout shows the scale: spread past the maximum springs back to it, pinched in stops at the minimum
                string[] screens = run.Run(START + "pinch 120 200 40 100;screen;pinch 120 200 100 20;screen", true).Split("form ");
                Assert.Contains("text 25,15 150%", screens[1]);
                Assert.Contains("text 25,15 50%", screens[2]);
            }
        }

        [Fact]
        public void TimePassesCustomersPayAndMonthEndsReportThenShowTheSeason() {
            using (GameRun run = new GameRun()) {
                string cmds = START + "hold 6 1060;";
                for (int i = 0; i < 35; i++) {
                    cmds += "frames 20;screen;";
                }
                string output = run.Run(cmds, debug: true);
                Assert.DoesNotContain("Exception", output);
                // two months: the month shows 3, money rose, customers are on the map
                Assert.Contains("text 201,4 3\n", output);
                Assert.Matches(@"text \d+,22 3,(0[1-9]\d|[1-9]\d\d)万", output);
                Assert.Matches(@"text 1\d\d,11 [1-9]\d*人", output);
                Assert.Contains("2月の報告", output);
                Assert.Matches(@"売上\ntext \d+,\d+ <pic=money>[1-9][\d,]*万", output);
                Assert.Matches(@"text \d+,\d+ \+[1-9]\d*\n", output);
                Assert.Contains("今月は黒字でした。", output);
                Assert.Contains("text 120,112 季節", output);
                Assert.Contains("50%OFF", output);
            }
        }

        [Fact]
        public void MonthlyReportsDetailOpensTheOtherStationsProfits() {
            using (GameRun run = new GameRun()) {
                // A month on the first map (its profit kept at the month end); debug rows 13 (every map opened)
                // and 22 (map select): みなと町 started, saving the first map; row 60 starts the monthly report.
                string o = run.Run(START + "hold 6 600;key 0;frames 2;" + string.Concat(Enumerable.Repeat("key down;", 13)) + "key select;"
                    + string.Concat(Enumerable.Repeat("key down;", 9)) + "key select;frames 5;key right;frames 10;tap 118 226;frames 10;key select;frames 30;key select;frames 60;"
                    + "key 0;frames 2;" + string.Concat(Enumerable.Repeat("key down;", 60)) + "key select;frames 10;screen;tap 199 251;frames 20;screen;key soft2;frames 5;screen", debug: true);
                string[] screens = o.Split("form ");
                Assert.Contains("text 31,251 駅ごとの利益", screens[1]);
                Assert.Contains("text 199,252 詳細", screens[1]);
                Assert.StartsWith("SubForm", screens[2]);
                Assert.Matches(@"text \d+,\d+ 他の駅の売上\n(.*\n)*text \d+,\d+ ひかり町\n.*\ntext \d+,\d+ [1-9][\d,]*万\n(.*\n)*text \d+,\d+ やまなみ町\n.*\ntext \d+,\d+ まだ開発していません…", screens[2]);
                Assert.StartsWith("GameForm", screens[3]);
                Assert.Contains("月の報告", screens[3]);
            }
        }

        [Fact]
        public void BuildingInfoShowsForItsFramesOpensDetailsAndDestroys() {
            using (GameRun run = new GameRun()) {
                // the shop: info, details, closed; destroyed (撤去, then a tap on it), so a tap there shows nothing
                string output = run.Run(START + "tap 120 80;frames 2;screen;tap 150 290;frames 3;screen;tap 214 15;frames 5;"
                    + "tap 120 80;frames 2;tap 150 310;frames 3;tap 120 80;frames 2;tap 120 80;frames 2;screen;"
                    // the gate (moved, not destroyed) shows its info for its frames
                    + "tap 180 80;frames 100;screen;frames 200;screen");
                string[] screens = output.Split("form ");
                Assert.Contains("text 8,287 売店", screens[1]);
                Assert.Contains("text 199,311 撤去", screens[1]);
                Assert.Contains("施設の情報", screens[2]);
                Assert.Contains("売店", screens[2]);
                Assert.StartsWith("GameForm", screens[3]);
                Assert.DoesNotContain("売店", screens[3]);
                Assert.Contains("text 8,287 改札", screens[4]);
                Assert.Contains("text 127,291 移動", screens[4]);
                Assert.DoesNotContain("撤去", screens[4]);
                Assert.DoesNotContain("改札", screens[5]);
            }
        }

        static int Minutes(string screen) {
            Match m = Regex.Match(screen, @"text \d+,1 (\d+):(\d\d)\n");
            return int.Parse(m.Groups[1].Value) * 60 + int.Parse(m.Groups[2].Value);
        }

        [Fact]
        public void HighSpeedModeRentedAndSwitchedOnRunsThreeTicksAFrameUntilTheNextStart() {
            using (GameRun run = new GameRun()) {
                // 50 coins from the coin shop (item tab, shop, coin shop); the main menu's speed button rents the mode
                // for 20 and, tapped again, switches it on; back on the map, then saved
                string[] s = run.Run(START + "tap 12 175;frames 20;tap 57 109;frames 5;key select;frames 5;tap 160 130;frames 3;key select;frames 5;"
                    + "tap 20 170;frames 2;key select;frames 45;key select;frames 5;key soft2;frames 5;"
                    + "tap 218 106;frames 3;key select;frames 3;key select;frames 5;tap 218 106;frames 3;key soft2;frames 5;screen;frames 100;screen;key soft1;frames 3")
                    .Split("form ");
                // 6 seconds a tick: 100 frames are 10 minutes, 20 when a loaded machine doubles them; 30 at three a frame
                Assert.True(Minutes(s[2]) - Minutes(s[1]) >= 25, s[1] + s[2]);
                Assert.Contains("text 207,37 30\n", s[2]);
                // the next start ends the rental: the button asks again
                string next = run.Run("frames 500;tap 120 258;frames 100;tap 220 340;frames 10;tap 218 106;frames 3;screen");
                Assert.Contains("高速モードを使うには", next);
            }
        }
    }

    /// <summary>
    /// Catching and the mail icon, switched on or filled from the debug menu (key 0, rows counted up
    /// from the last).
    /// </summary>
    public class GameScreenDebugTests {
        const string START = GameRun.NEW_GAME;
        // 人捕捉: 9 rows up, toggled, menu closed
        const string CATCH = "key 0;frames 3;key up;key up;key up;key up;key up;key up;key up;key up;key up;frames 2;key select;key soft2;frames 2;";

        [Fact]
        public void CatchingEasesTheCursorToTheTappedChipAndReturnsToTheMainState() {
            using (GameRun run = new GameRun()) {
                // the gate caught at 180,80 is then at the centre, where a tap (catching off) shows it
                string output = run.Run(START + CATCH + "tap 180 80;frames 10;screen;" + CATCH + "tap 120 180;frames 2;screen", debug: true);
                string[] screens = output.Split("form ");
                Assert.DoesNotContain("text 8,287 改札", screens[1]);
                Assert.Contains("text 8,287 改札", screens[2]);
            }
        }

        [Fact]
        public void FeverGaugeFilledByPlayShowsTheButtonThatStartsFever() {
            using (GameRun run = new GameRun()) {
                // debug fast-forward (key 6, 50 ticks a frame): customers' payments fill the gauge in about five months
                // the mail icon beside the button opens the mail box (its help closed), then the button
                string[] s = run.Run(START + "screen;hold 6 3300;screen;tap 216 76;frames 40;screen;key select;frames 10;key soft2;frames 10;"
                    + "tap 164 70;frames 2;screen", debug: true).Split("form ");
                Assert.DoesNotContain("フィーバー", s[1]);
                Assert.Matches(@"text 164,7[01] フィーバー\n", s[2]);
                Assert.Contains("text 10,12 メール\n", s[3]);
                Assert.Contains("フィーバー中！", s[4]);
            }
        }

        [Fact]
        public void TheMailIconShowsTheUnreadMail() {
            using (GameRun run = new GameRun()) {
                // 全メール受信: 6 rows up
                string output = run.Run(START + "screen;key 0;frames 3;key up;key up;key up;key up;key up;key up;frames 2;key select;frames 3;screen", debug: true);
                string[] screens = output.Split("form ");
                Assert.DoesNotContain("text 230,66 ", screens[1]);
                Assert.Contains("text 230,66 6\n", screens[2]);
            }
        }
    }

    /// <summary>
    /// The game world in the process, booted by the program's own start (BootForm loads res/data,
    /// map select starts a new game). All in-process tests that touch AppData live here.
    /// </summary>
    [Collection("AppData")]
    public class GameWorldTests : IClassFixture<GameWorldTests.World> {
        public class World {
            public World() {
                Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(Path.GetTempPath(), "game-world-" + Guid.NewGuid().ToString("N")));
                Type host = typeof(AppData).Assembly.GetType("UnityEngine.Host");
                BindingFlags any = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
                host.GetMethod("Start", any).Invoke(null, null);
                command_ = host.GetMethod("Command", any);
                Run("frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 20");
            }

            MethodInfo command_;

            public void Run(string commands) {
                foreach (string c in commands.Split(';')) {
                    command_.Invoke(null, new object[] { c.Split(' ') });
                }
            }
        }

        readonly AppData apdat_ = AppData.GetInstance();
        readonly World world_;

        public GameWorldTests(World world) {
            world_ = world;
        }

        static byte[] Bytes(Action<OutputStream> serialize) {
            ByteArrayOutputStream os = new ByteArrayOutputStream();
            serialize(os);
            return os.ToByteArray();
        }

        // BootForm's load filled the tables from res/data when the world booted.
        [Fact]
        public void BootLoadFillsTablesChipRolesAndAffinityTableFromResData() {
            AppData ad = apdat_;
            BaseData[][] tables = { ad.chipModels_, ad.mapList_, ad.eventMsgs_, ad.talks_, ad.news_, ad.manuals_,
                ad.itemData_, ad.characters_, ad.charaEventData_, ad.mailData_, ad.carModels_, ad.eventData_,
                ad.routeData_, ad.researchData_, ad.affinityData_, ad.mapGroup_, ad.traders_, ad.skillData_,
                ad.rankingData_, ad.popEventData_, ad.missionData_, ad.seasonBonusData_, ad.seasonEventData_,
                ad.mapTextData_, ad.tutorialData_ };
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(AppContext.BaseDirectory, "res", "data.zip"))) {
                string[] names = BootTests.Lines(zip, "scr.inf");
                Assert.Equal(25, names.Length);
                for (int i = 0; i < 25; i++) {
                    Assert.True(BootTests.Lines(zip, names[i]).Length == tables[i].Count(d => d != null), names[i]);
                }
            }
            Assert.Equal("空き", ad.chipModels_[0].name_);
            Assert.Equal(133136, ad.chipModels_[20].flag_);
            Assert.Equal(172, ad.chipModels_.Length - 1);
            Assert.Equal("みなと町", ad.mapList_[1].name_);
            Assert.Equal(2000, ad.mapList_[1].population_);
            Assert.Equal(new[] { -5, -10 }, ad.affinityData_[1].values_);
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 },
                new[] { ad.hideChip_, ad.wildChip_, ad.expandableChip_, ad.floorChip_, ad.atriumChip_, ad.destructChip_ });
            Assert.Equal(new[] { 0, 1 }, ad.affinityTable_[20]);
            Assert.Equal(new[] { 2, 3 }, ad.affinityTable_[21]);
            Assert.Equal(new[] { 4 }, ad.affinityTable_[23]);
            Assert.Empty(ad.affinityTable_[14]);
        }

        [Fact]
        public void NewMapHasTheFloorsAreasPlatformsAndChipsOfItsMapData() {
            Map map = apdat_.map_;
            MapData md = map.GetMapData();
            Assert.Equal(md.topFloor_ - md.bottomFloor_ + 1, map.floor_.Length);
            Assert.Equal(md.expandAreas_.Length, map.expandableAreas_.Size());
            Assert.Equal(md.platforms_.Length, map.platforms_.Size());
            for (int i = 0; i < md.platforms_.Length; i++) {
                int[] p = md.platforms_[i];
                Platform pl = map.platforms_.ElementAt(i);
                Assert.Equal(new[] { p[0], p[1], p[2], p[3], p[4] }, new[] { pl.floor_, pl.rect_.x, pl.rect_.y, pl.rect_.width, pl.rect_.height });
            }
            for (int f = 0; f < map.floor_.Length; f++) {
                Assert.Equal(md.bottomFloor_ + f >= md.initBottomFloor_ && md.bottomFloor_ + f <= md.initTopFloor_, map.floor_[f].opened_);
                for (int yi = 0; yi < md.heightNum_; yi++) {
                    for (int xi = 0; xi < md.widthNum_; xi++) {
                        MapChip c = map.GetMapChipAt(f, xi, yi);
                        int model = md.chips_[f][yi * md.widthNum_ + xi];
                        if (c.building_ == null) {
                            Assert.Equal(model, c.model_);
                        } else if (c.building_.mapchips_[0][0] == c) {
                            Assert.Equal(model, c.building_.model_.id_);
                        }
                    }
                }
            }
        }

        [Fact]
        public void AstarFindsTheShortestWalkableRouteAndNoneThroughAWall() {
            Map map = apdat_.map_;
            int floor = map.GetGroundFloorIndex() - 1;
            // B1: platform along row 3 from x 1 to 10 (a hidden strip beyond), track (a wall) along row 4
            java.util.Vector<Node> route = map.astar_.SearchRoute(floor, 1, 3, 10, 3);
            int length = 0;
            for (int i = 1; i < route.Size(); i++) {
                Node a = route.ElementAt(i - 1), b = route.ElementAt(i);
                length += Math.Abs(a.xi_ - b.xi_) + Math.Abs(a.yi_ - b.yi_);
            }
            Assert.Equal(9, length);
            foreach (Node n in route.ToArray()) {
                Assert.False(map.GetMapChipAt(floor, n.xi_, n.yi_).GetModel(false).Check(1 << 28));
            }
            java.util.Vector<Node> wall = map.astar_.SearchRoute(floor, 1, 3, 5, 4);
            Assert.True(wall == null || wall.Size() == 0);
        }

        [Fact]
        public void ADayMovesTheClockAndRecordsIncomeInTheBooksAndTheMoney() {
            BalanceRecordManager brm = BalanceRecordManager.GetInstance();
            long money = apdat_.GetMoney();
            long income = brm.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly);
            long expense = brm.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly);
            int day = apdat_.save_.ints[11], clock = apdat_.save_.ints[13];
            for (int i = 0; i < 14400; i++) {
                apdat_.game_.Update();
            }
            Assert.NotEqual(day, apdat_.save_.ints[11]);
            Assert.Equal(clock, apdat_.save_.ints[13]);
            long earned = brm.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly) - income;
            Assert.True(earned > 0);
            Assert.Equal(earned - (brm.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly) - expense), apdat_.GetMoney() - money);
        }

        [Fact]
        public void ASavedMapAndGameLoadBackEqual() {
            for (int i = 0; i < 600; i++) {
                apdat_.game_.Update();
            }
            byte[] map = Bytes(apdat_.map_.Serialize), game = Bytes(apdat_.game_.Serialize);
            int clock = apdat_.save_.ints[13];
            apdat_.OnSaveGame(false);
            apdat_.map_.RemoveBuilding(apdat_.map_.buildings_.FirstElement());
            apdat_.LoadGame(AppData.currentSaveSlot_);
            Assert.Equal(map, Bytes(apdat_.map_.Serialize));
            Assert.Equal(game, Bytes(apdat_.game_.Serialize));
            Assert.Equal(clock, apdat_.save_.ints[13]);
        }

        // Route select (27) refuses a route for a platform without a train when all 30 set slots are used.
        [Fact]
        public void RouteForAPlatformWithoutATrainWhenEverySetSlotIsUsedShowsTheNoFreeSlotMessage() {
            TrainManager tm = TrainManager.GetInstance();
            StringWriter screen = new StringWriter();
            TextWriter stdout = Console.Out;
            apdat_.OnSaveGame(false);
            try {
                apdat_.PopAllSubForms();
                // The set editor's removal of 1番線's set, then every free slot filled as route select fills one.
                Platform platform = apdat_.map_.platforms_.FirstElement();
                tm.RemoveTrainSet(tm.SearchTrainSet(platform.platformNo_));
                for (int slot = tm.SearchEmptyTrainSetSlot(); slot != -1; slot = tm.SearchEmptyTrainSetSlot()) {
                    tm.CreateTrainSet(slot, new[] { apdat_.carModels_[0] });
                }
                TrainSet[] sets = (TrainSet[])TrainSetManager.GetInstance().trainSetSlots_.Clone();
                // The menu's 路線 row; ひかり地下鉄, platform select's 1番線, はい (the taps hit them
                // at both window heights seen: as booted, and 15 points lower after the class's other tests).
                apdat_.Push(form.SubForm.CreateRouteSelect(null));
                Console.SetOut(screen);
                world_.Run("frames 45;tap 100 135;frames 5;key select;frames 20;tap 100 60;frames 5;key select;frames 20;"
                    + "tap 58 134;frames 20;screen");
                Assert.Matches(@"text \d+,\d+ 編成の枠がいっぱいです。", screen.ToString());
                Assert.Null(tm.SearchTrainSet(platform.platformNo_));
                Assert.Equal(sets, TrainSetManager.GetInstance().trainSetSlots_);
            } finally {
                Console.SetOut(stdout);
                apdat_.PopAllSubForms();
                apdat_.LoadGame(AppData.currentSaveSlot_);
            }
        }

        // Nothing in play opens these two (the debug rows level up directly), so they are pushed as SubForm(type) and run.
        [Fact]
        public void TheLoadsLevelTheTownUpAndReturnToTheGame() {
            int entrance = apdat_.map_.entranceLevel_, background = apdat_.map_.backgroundLevel_;
            StringWriter screen = new StringWriter();
            TextWriter stdout = Console.Out;
            apdat_.OnSaveGame(false);
            try {
                // the forms that other tests' updates pushed arrive at the next frame
                world_.Run("frames 1");
                apdat_.PopAllSubForms();
                Console.SetOut(screen);
                apdat_.Push(new form.SubForm(form.SubForm.TYPE_BACKGROUND_LOAD));
                world_.Run("frames 5;screen;frames 20;screen");
                apdat_.Push(new form.SubForm(form.SubForm.TYPE_ENTRANCE_LOAD));
                world_.Run("frames 5;screen;frames 20;screen");
                string[] screens = screen.ToString().Split("form ");
                for (int i = 2; i <= 4; i += 2) {
                    Assert.StartsWith("GameForm", screens[i]);
                    Assert.DoesNotContain("読み込み中", screens[i]);
                }
                Assert.Contains("ただいま読み込み中…", screens[1]);
                Assert.Contains("ただいま読み込み中…", screens[3]);
                Assert.Equal(new[] { entrance + 1, background + 1 }, new[] { apdat_.map_.entranceLevel_, apdat_.map_.backgroundLevel_ });
            } finally {
                Console.SetOut(stdout);
                apdat_.PopAllSubForms();
                apdat_.LoadGame(AppData.currentSaveSlot_);
            }
        }

        [Fact]
        public void TheTownLevelsUpOnlyWhenItsPopulationIsReached() {
            int level = apdat_.save_.ints[22];
            apdat_.save_.ints[18] = apdat_.GetNextPopulation() - 1;
            apdat_.LevelTownUp();
            Assert.Equal(level, apdat_.save_.ints[22]);
            apdat_.save_.ints[18] = apdat_.GetNextPopulation();
            apdat_.LevelTownUp();
            Assert.Equal(level + 1, apdat_.save_.ints[22]);
        }
    }
}
