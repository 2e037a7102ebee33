using Xunit;

namespace Game.Tests {
    /// <summary>
    /// Trains, routes, the car list and car development, played through the program.
    /// </summary>
    public class TrainTests {
        // New game on the first map; the first look at the build menu opens the train menus.
        const string START = GameRun.NEW_GAME;
        const string GAME = START + "tap 12 72;frames 20;key select;frames 50;key soft2;frames 10;";
        // The pad's debug key, the debug menu's money row turned down to -7,000 and its coin row up to 10.
        const string MONEY_SHORT = "tap 20 318;frames 3;key down;key down;key down;key down;key down;key down;key down;key down"
            + ";key down;key down;key down;key down;key down;key down;key left;frames 2;key down;key right;key soft2;frames 3;";
        // The 運営 tab of the main menu.
        const string RUN_TAB = GAME + "tap 12 120;frames 20;";
        // 編成: the train-set list.
        const string TRAIN_SETS = RUN_TAB + "tap 57 109;frames 5;key select;frames 45;";
        // 編成を変える on set 1 (the editor opens with no notice now).
        const string EDIT_SET1 = TRAIN_SETS + "tap 100 100;frames 10;key select;frames 20;tap 58 174;frames 20;";
        // From the list, 編成を変える on set 1 again.
        const string EDIT_AGAIN = "tap 100 100;frames 10;key select;frames 20;tap 58 174;frames 20;";
        // Pick 特急ひかり号 (none in stock) into the empty slot: confirm, buy.
        const string BUY_EXPRESS = "key select;frames 30;key select;frames 30;";
        // 研究開発: recruit the first researcher, open 車両開発 and its confirm for the subway car.
        const string DEVELOP = RUN_TAB + "tap 57 73;frames 5;key select;frames 45;tap 115 130;frames 5;key select;frames 45;"
            + "key select;frames 10;key select;frames 30;key select;frames 30;key select;frames 45;key select;frames 10;"
            + "tap 68 120;frames 5;key select;frames 20;key select;frames 20;key select;frames 20;";

        [Fact]
        public void EditorBuysCarsUpToTheMaximumAndAppliesTheSet() {
            using (GameRun run = new GameRun()) {
                // Three cars bought fill the map's four; a fourth pick changes nothing.
                string[] screens = run.Run(EDIT_SET1 + "tap 130 250;frames 5;key select;frames 60;screen;key select;frames 30;"
                    + BUY_EXPRESS + BUY_EXPRESS + BUY_EXPRESS + "tap 170 300;frames 30;screen").Split("form ");
                Assert.Equal(3, screens.Length);
                Assert.Contains("車両の入替え", screens[1]);
                Assert.Contains("+64", screens[1]);
                Assert.Contains("購入", screens[1]);
                Assert.Contains("車両の編成 4/30 車両", screens[2]);
                Assert.Contains("B1 1番線の編成が完了しました", screens[2]);
            }
        }

        [Fact]
        public void MissingCarIsPaidWithCoinsWhenMoneyIsShort() {
            using (GameRun run = new GameRun()) {
                // The express (50万, none in stock) into set 1's empty slot: confirm, then the coin offer (5) taken
                // and the shortage notice closed; done.
                string[] screens = run.Run(START + MONEY_SHORT + EDIT_SET1.Substring(START.Length) + "tap 130 250;frames 5;key select;frames 30;"
                    + "key select;frames 30;screen;key select;frames 30;key select;frames 30;tap 170 300;frames 30;screen", debug: true).Split("form ");
                Assert.Equal(3, screens.Length);
                Assert.Contains("お金が足りません", screens[1]);
                Assert.Contains("車両の編成 2/30 車両", screens[2]);
                Assert.Contains("text 127,2 -7,000万", screens[2]);
                // 10 coins less the 5 of the car.
                Assert.Contains("text 223,17 5", screens[2]);
            }
        }

        [Fact]
        public void EditorCloseUndoesPicksAndRemovals() {
            using (GameRun run = new GameRun()) {
                string[] screens = run.Run(EDIT_SET1 + "tap 130 250;frames 5;" + BUY_EXPRESS
                    + "tap 38 110;frames 3;tap 70 300;frames 5;key soft2;frames 20;screen;tap 178 174;frames 20;screen;"
                    + EDIT_AGAIN + "tap 130 250;frames 5;key select;frames 60;screen").Split("form ");
                Assert.Equal(4, screens.Length);
                Assert.Contains("変更せずに戻りますか？", screens[1]);
                Assert.Contains("車両の編成 1/30 車両", screens[2]);
                Assert.Contains("text 220,98 80人", screens[2]);
                // The car bought and given back is not left in stock: it is for sale again.
                Assert.Contains("購入", screens[3]);
            }
        }

        [Fact]
        public void TapInANewSetsEditorReachesNotTheListUnderIt() {
            using (GameRun run = new GameRun()) {
                // Set 2's editor: a tap on a blank spot over the list's row of set 3, then 決定 on the first car.
                string output = run.Run(TRAIN_SETS + "tap 100 160;frames 5;key select;frames 45;tap 150 200;frames 5;screen;"
                    + "key select;frames 10;screen");
                string[] screens = output.Split("form ");
                Assert.DoesNotContain("Exception", output);
                Assert.Equal(3, screens.Length);
                Assert.Contains("text 197,302 編成完了", screens[1]);
                Assert.Contains("車両の入替え", screens[2]);
            }
        }

        [Fact]
        public void LeavingIsRefusedWhileARoutedPlatformHasNoTrain() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(EDIT_SET1 + "tap 38 110;frames 3;tap 70 300;frames 5;tap 170 300;frames 45;"
                    + "key soft2;frames 20;screen");
                Assert.Contains("車両の編成 0/30 車両", output);
                Assert.Contains("電車がないホームがあります。", output);
            }
        }

        [Fact]
        public void PlacingANewSetSwapsOutTheOneOnThePlatform() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(TRAIN_SETS + "tap 100 160;frames 5;key select;frames 45;"
                    + "tap 80 250;frames 5;key select;frames 30;key select;frames 30;tap 170 300;frames 45;"
                    + "tap 100 160;frames 5;key select;frames 20;tap 178 174;frames 20;"
                    + "tap 100 120;frames 5;key select;frames 20;screen");
                Assert.Contains("編成2を1番線に配置しました。", output);
                Assert.Contains("text 80,83 未配置", output);
            }
        }

        [Fact]
        public void RouteIsSetThroughThePlatformSelect() {
            using (GameRun run = new GameRun()) {
                // 戻る on the platform select goes back to the routes without asking for a platform.
                string[] s = run.Run(RUN_TAB + "tap 57 145;frames 5;key select;frames 45;key select;frames 10;"
                    + "tap 100 175;frames 5;key select;frames 20;screen;key soft2;frames 5;screen;"
                    + "tap 100 175;frames 5;key select;frames 45;key select;frames 5;tap 58 174;frames 20;screen").Split("form ");
                Assert.Contains("何番線に設定しましょう", s[1]);
                Assert.Contains("接続する路線", s[2]);
                Assert.DoesNotContain("番線の選択", s[2]);
                Assert.DoesNotContain("設定しますか", s[2]);
                Assert.Contains("ひかり地下鉄を設定しました！", s[3]);
            }
        }

        [Fact]
        public void RouteOnAPlatformWithoutATrainMakesItsDefaultSet() {
            using (GameRun run = new GameRun()) {
                // The debug menu's 車両の編成 row (set 1's editor): its car removed, done, so the set is gone from 1番線.
                string unset = "key 0;frames 3;" + string.Concat(System.Linq.Enumerable.Repeat("key up;", 25))
                    + "key select;frames 20;tap 38 60;frames 3;tap 70 254;frames 5;tap 170 254;frames 45;key soft2;frames 5;";
                // Then 路線: ひかり地下鉄 on 1番線 (platform select, はい), and the train-set list.
                string[] screens = run.Run(START + unset + RUN_TAB.Substring(START.Length) + "tap 57 145;frames 5;key select;frames 45;"
                    + "tap 100 175;frames 5;key select;frames 20;screen;tap 100 100;frames 5;key select;frames 20;tap 58 174;frames 20;screen;"
                    + "frames 20;key select;frames 40;tap 220 340;frames 10;" + TRAIN_SETS.Substring(GAME.Length) + "screen", debug: true).Split("form ");
                Assert.Equal(4, screens.Length);
                Assert.Contains("新しく車両を配置する", screens[1]);
                Assert.Contains("ひかり地下鉄を設定しました！", screens[2]);
                Assert.Contains("車両の編成 1/30 車両", screens[3]);
                Assert.Contains("text 148,83 編成2", screens[3]);
            }
        }

        [Fact]
        public void CarListShowsTheCars() {
            using (GameRun run = new GameRun()) {
                // Left from the first page goes to the last of the catalogue's 8 pages.
                string[] s = run.Run(GAME + "tap 12 216;frames 10;tap 57 109;frames 5;key select;frames 60;screen;key left;frames 3;screen").Split("form ");
                Assert.Contains("ひかり1000形", s[1]);
                Assert.Contains("100人", s[1]);
                Assert.Contains("text 10,60 車両一覧 8/8", s[2]);
                Assert.Contains("まだ発見されていません…", s[2]);
                Assert.DoesNotContain("Exception", s[2]);
            }
        }

        [Fact]
        public void TraderIsChosenOnlyFromTheApplicants() {
            using (GameRun run = new GameRun()) {
                // The layout's shop, one cell left of the ticket gate, seeks a tenant.
                string[] screens = run.Run(GAME + "frames 650;tap 110 80;frames 20;screen;"
                    + "tap 100 175;frames 5;key select;frames 20;screen;"
                    + "tap 100 135;frames 5;key select;frames 20;tap 110 80;frames 20;screen").Split("form ");
                Assert.Equal(4, screens.Length);
                Assert.Contains("申請 1件", screens[1]);
                Assert.Contains("まちかど商店", screens[1]);
                Assert.Contains("申請がありませんでした…", screens[1]);
                // The trader that did not apply cannot be chosen.
                Assert.Contains("申請 1件", screens[2]);
                Assert.Contains("売店", screens[3]);
                Assert.DoesNotContain("申請", screens[3]);
            }
        }

        [Fact]
        public void PaidDevelopmentBringsTheNewCarByMail() {
            using (GameRun run = new GameRun()) {
                // The mail box's first-time help is closed before the report is read.
                string output = run.Run(DEVELOP + "tap 58 174;frames 45;screen;key select;frames 45;key select;frames 10;"
                    + "key soft2;frames 10;key soft2;frames 700;tap 215 75;frames 40;key select;frames 10;"
                    + "key select;frames 10;tap 69 219;frames 5;key select;frames 30;screen");
                Assert.Contains("車両の開発を開始しました", output);
                Assert.Contains("車両「地下鉄3000形」を手に入れました！", output);
            }
        }

        [Fact]
        public void InstantFinishIsRefusedWithoutCoins() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(DEVELOP + "tap 178 174;frames 5;key select;frames 20;screen");
                Assert.Contains("コインが足りません", output);
                Assert.DoesNotContain("実施中", output);
            }
        }
    }
}
