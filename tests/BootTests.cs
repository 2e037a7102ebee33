/*
 * Drives the whole program end to end through GameRun. Each Run takes a script of
 * semicolon-separated steps (frames, tap, press, hold, key, a typed line, screen) and returns the
 * printed output. In that output each screen step starts with a form line followed by text lines
 * placed at x,y. Each Run starts the program again over the same save folder, so what one Run
 * saves is what the next one finds. The script constants build on one another, and the tests are
 * split across three classes so xUnit can run the classes side by side. Corrupt and file deletions
 * in rs0 and the pref files drive the save recovery paths.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using data;
using main;
using Xunit;

namespace Game.Tests {
    public class BootTests {
        /// <summary>
        /// Enough frames from start to pass the test screen and the loading screen; the first test
        /// finds the title 504 frames in.
        /// </summary>
        internal const string TITLE = "frames 500";
        /// <summary>
        /// From the title, tap 120 258 opens map select, tap 118 226 asks about the station, and
        /// select starts the game on the first map.
        /// </summary>
        internal const string NEW_GAME = TITLE + ";tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 100";
        // Debug screen (key 0 with GAME_DEBUG=1), cursor on its money row.
        internal const string DEBUG_MONEY = ";key 0;frames 2" + ";key down;key down;key down;key down;key down;key down;key down"
            + ";key down;key down;key down;key down;key down;key down;key down;screen";
        // Main menu opened at 情報, dragged to タイトルへ, which is chosen.
        internal const string BACK_TO_TITLE = ";" + MenuTests.BACK_TO_TITLE;

        /// <summary>
        /// The files stay in place but hold bytes that the tests below show are rejected, so the
        /// recovery code meets a bad record rather than a missing one.
        /// </summary>
        internal static void Corrupt(GameRun run, params string[] files) {
            foreach (string f in files) {
                File.WriteAllBytes(Path.Combine(run.saveDir_, f), Encoding.ASCII.GetBytes("broken record"));
            }
        }

        [Fact]
        public void StartShowsTestScreenThenLoadingThenTitleAndCreatesTheSaveStore() {
            using (GameRun run = new GameRun()) {
                // Screens are taken at frames 60, 64 and 504 and after the tap. Splitting on "form
                // " puts any text before the first screen in parts[0], so parts[1] is the first
                // screen.
                string o = run.Run("frames 60;screen;frames 4;screen;frames 440;screen;tap 120 258;frames 30;screen");
                string[] parts = o.Split("form ");
                Assert.Contains("DummyForm", parts[1]);
                Assert.Contains("text 120,180 テスト中です", parts[1]);
                Assert.StartsWith("BootForm 0", parts[2]);
                Assert.Contains("しばらくお待ちください", parts[2]);
                Assert.StartsWith("TitleForm 1", parts[3]);
                Assert.Contains("text 75,57 ひかり町", parts[4]);
                string rs = Path.Combine(run.saveDir_, "rs0");
                // The save store already exists after the first start, with no game played, and
                // record 22 holds the same bytes as record 0.
                Assert.Equal(33, Directory.GetFiles(rs).Length);
                Assert.True(new FileInfo(Path.Combine(rs, "0.dat")).Length > 0);
                Assert.Equal(File.ReadAllBytes(Path.Combine(rs, "0.dat")), File.ReadAllBytes(Path.Combine(rs, "22.dat")));
            }
        }

        internal static string[] Lines(ZipArchive zip, string name) {
            using (StreamReader r = new StreamReader(zip.GetEntry(name).Open())) {
                // Stripping \r makes CRLF entries split like LF ones, and empty lines are dropped,
                // so the indexes count non-empty rows only. A missing entry makes GetEntry return
                // null, and Open then throws.
                return r.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
            }
        }

        [Fact]
        public void ARowWithAFieldMissingEndsInTheErrorDialogAndConfirmingEndsTheProgram() {
            // A private copy of the program, so the edited data.zip affects no other test;
            // programDir_ points GameRun at this copy.
            string prog = Path.Combine(Path.GetTempPath(), "game-prog-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(prog, "res"));
            try {
                foreach (string f in new[] { "Game.dll", "Game.deps.json", "Game.runtimeconfig.json" }) {
                    File.Copy(Path.Combine(AppContext.BaseDirectory, f), Path.Combine(prog, f));
                }
                string zipPath = Path.Combine(prog, "res", "data.zip");
                File.Copy(Path.Combine(AppContext.BaseDirectory, "res", "data.zip"), zipPath);
                using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Update)) {
                    ZipArchiveEntry e = zip.GetEntry("affinity.txt");
                    // The rows are read before the Delete below, because Lines opens the entry
                    // itself.
                    string[] rows = Lines(zip, "affinity.txt");
                    // The second non-empty row loses its last tab and the field after it.
                    rows[1] = rows[1].Substring(0, rows[1].LastIndexOf('\t'));
                    e.Delete();
                    using (StreamWriter w = new StreamWriter(zip.CreateEntry("affinity.txt").Open())) {
                        // The rows are written back joined with \n, with a final newline.
                        w.Write(string.Join("\n", rows) + "\n");
                    }
                }
                using (GameRun run = new GameRun()) {
                    run.programDir_ = prog;
                    // TITLE's 500 frames end on the error dialog instead of the title, and select
                    // answers that dialog.
                    string o = run.Run(TITLE + ";screen;key select;frames 5;screen");
                    Assert.Contains("form SubForm 4", o);
                    Assert.Contains("text 115,62 読み込みに失敗しました。", o);
                    Assert.DoesNotContain("TitleForm", o);
                    // The program has ended: the second screen prints nothing.
                    Assert.Single(o.Split('\n'), l => l.StartsWith("form "));
                }
            } finally {
                // This runs even when an assertion fails, so the copy never outlives the test.
                Directory.Delete(prog, true);
            }
        }

        [Fact]
        public void BrokenSystemSaveIsRecoveredFromItsMirrorElseDefaultsAreWritten() {
            using (GameRun run = new GameRun()) {
                // soft1 in the game leaves a saved game, which the next Run continues.
                run.Run(NEW_GAME + ";key soft1;frames 3");
                Corrupt(run, "rs0/0.dat");
                // Only record 0 is broken, yet the title tap still reaches the game, so the system
                // record came back from record 22.
                Assert.Contains("form GameForm 2", run.Run(TITLE + ";tap 120 258;frames 100;screen"));
                // Every copy of the system data is now broken: records 0, 22 and 11, and
                // pref_sys.dat.
                Corrupt(run, "rs0/0.dat", "rs0/22.dat", "rs0/11.dat", "pref_sys.dat");
                string o = run.Run(TITLE + ";screen;tap 120 258;frames 30;screen");
                Assert.Contains("form TitleForm 1", o);
                // With the defaults written, the title tap lands on map select instead of
                // continuing the game.
                Assert.Contains("text 10,12 地域のマップ 1/3", o);
                Assert.DoesNotContain("GameForm", o);
            }
        }
    }

    // Title, new game, save and continue: a class of their own, so they run beside BootTests.
    public class BootTitleTests {
        /// <summary>
        /// Shared with BootTests, so both classes play the same scripts.
        /// </summary>
        const string TITLE = BootTests.TITLE;
        const string NEW_GAME = BootTests.NEW_GAME;
        const string DEBUG_MONEY = BootTests.DEBUG_MONEY;
        const string BACK_TO_TITLE = BootTests.BACK_TO_TITLE;

        [Fact]
        public void TitleSoftKeysAskAboutTheSiteAndTheExit() {
            using (GameRun run = new GameRun()) {
                string o = run.Run(TITLE + ";key soft1;frames 3;screen;tap 150 120;frames 3;key soft1;frames 3;key select;frames 3"
                    + ";key soft2;frames 3;screen;tap 150 120;frames 3;screen;key soft2;frames 3;tap 50 120;frames 3;screen");
                string[] parts = o.Split("form ");
                Assert.Contains("text 115,62 ヒカリネットへ接続します", parts[1]);
                // Of the two site prompts, exactly one opens the browser, which prints this line.
                Assert.Equal(1, o.Split('\n').Count(l => l == "browser " + GameDefines.URL_SITE));
                Assert.Contains("text 115,62 ゲームを終了します", parts[2]);
                Assert.StartsWith("TitleForm 1", parts[3]);
                // The leading text plus three screens: the last screen step prints nothing, so tap
                // 50 120 on the exit prompt ended the program.
                Assert.Equal(4, parts.Length);
            }
        }

        [Fact]
        public void LongPressAsksToStartOverAndYesOpensMapSelect() {
            using (GameRun run = new GameRun()) {
                // The first prompt is refused with tap 196 126 and the title stays; the second is
                // accepted with tap 70 126.
                string o = run.Run(TITLE + ";press 120 100 32;frames 3;screen;tap 196 126;frames 3;screen"
                    + ";press 120 100 32;frames 3;tap 70 126;frames 5;screen");
                string[] parts = o.Split("form ");
                Assert.Contains("text 115,54 ゲームを始めからプレイしますか？", parts[1]);
                Assert.StartsWith("TitleForm 1", parts[2]);
                Assert.Contains("地域のマップ 1/3", parts[3]);
            }
        }

        [Fact]
        public void NewGameFromMapSelectStartsThatMapsGame() {
            using (GameRun run = new GameRun()) {
                // On map select, right moves to the second map, whose notice says it is not
                // playable; select closes the notice and left goes back before the first map is
                // started.
                string o = run.Run(TITLE + ";tap 120 258;frames 30;key right;frames 10;key select;frames 50;screen;key select;frames 5;key left;frames 10"
                    + ";tap 118 226;frames 30;screen;key select;frames 100;screen" + DEBUG_MONEY + ";key soft2;frames 2;key soft2;frames 10;screen", debug: true);
                string[] parts = o.Split("form ");
                Assert.Contains("text 75,57 みなと町", parts[1]);
                Assert.Contains("text 118,189 このマップはまだ遊べません。", parts[1]);
                Assert.Contains("text 73,24 この駅で", parts[2]);
                Assert.StartsWith("GameForm 2", parts[3]);
                // 3,000 is the money a new game starts with.
                Assert.Contains("text 130,174 ← 3,000 →", parts[4]);
                Assert.Contains("text 44,280 ひかり町", parts[5]);
                Assert.Contains("text 92,295 1,000人", parts[5]);
            }
        }

        [Fact]
        public void SaveThenBackToTitleThenTapContinuesWithTheSameMoney() {
            using (GameRun run = new GameRun()) {
                // One right on the debug money row adds 10,000 (3,000 becomes 13,000). soft2 then
                // soft1 saves, shown first as セーブ中 and then as 完了.
                string o = run.Run(NEW_GAME + DEBUG_MONEY + ";key right;frames 2;key soft2;frames 2;key soft1;frames 1;screen;frames 3;screen;key select;frames 3"
                    + BACK_TO_TITLE + ";screen;tap 120 258;frames 100;screen" + DEBUG_MONEY
                    // Back to the title again, and つづきから of the map select's menu: the map load
                    // draws no game form left under the title; the info tab shows the saved population.
                    + ";key soft2;frames 3" + BACK_TO_TITLE + ";press 120 100 32;frames 3;tap 70 126;frames 5;tap 118 226;frames 10;key select;frames 100"
                    + ";key soft2;frames 5;tap 16 208;frames 3;screen", debug: true);
                string[] parts = o.Split("form ");
                Assert.Contains("text 115,62 ゲームセーブ中", parts[2]);
                Assert.Contains("text 115,62 ゲームセーブ完了", parts[3]);
                Assert.StartsWith("TitleForm 1", parts[4]);
                Assert.StartsWith("GameForm 2", parts[5]);
                // The second debug screen shows the 13,000 that was saved before going back to the
                // title.
                Assert.Contains("text 130,174 ← 13,000 →", parts[6]);
                Assert.Contains("text 61,274 1000人", parts[7]);
                // Any exception text in the output fails the test, not only a wrong screen.
                Assert.DoesNotContain("Exception", o);
            }
        }

        [Fact]
        public void StationRenamedOnMapSelectShowsThereAndInTheGamesRanking() {
            using (GameRun run = new GameRun()) {
                // The rename button; the panel takes the next line as the typed name. Debug row 64 opens the national ranking.
                string o = run.Run(TITLE + ";tap 120 258;frames 30;tap 196 40;あおば駅;frames 3;screen;tap 118 226;frames 30;key select;frames 100"
                    + ";key 0;frames 2" + string.Concat(Enumerable.Repeat(";key down", 64)) + ";key select;frames 5;screen", debug: true);
                string[] parts = o.Split("form ");
                // The new name shows on map select at once, and in the game's ranking after the
                // start.
                Assert.Contains("text 118,35 あおば駅", parts[1]);
                Assert.Contains("text 53,342 あおば駅", parts[2]);
            }
        }

        [Fact]
        public void MapSelectMenuOfASavedMapRenamesContinuesAndRestarts() {
            // The title's long press and はい open map select; 決定 opens the menu, its cursor on つづきから.
            const string MENU = TITLE + ";press 120 100 32;frames 3;tap 70 126;frames 5;tap 118 226;frames 10";
            using (GameRun run = new GameRun()) {
                // Prepares the saved map: a new game, money raised to 13,000, saved with soft2
                // then soft1.
                run.Run(NEW_GAME + DEBUG_MONEY + ";key right;frames 2;key soft2;frames 2;key soft1;frames 3", debug: true);
                // 駅名を変える, then つづきから.
                string o = run.Run(MENU + ";screen;key right;key select;みなみ駅;frames 3;screen;key left;key select;frames 100;screen");
                string[] parts = o.Split("form ");
                // The menu's labels in this order, one text line each.
                Assert.Contains("text 40,24 はじめから\ntext 40,42 やり直す\ntext 120,32 つづきから\ntext 200,24 駅名を", parts[1]);
                Assert.Contains("text 118,35 みなみ駅", parts[2]);
                Assert.StartsWith("GameForm 2", parts[3]);
                // Continuing keeps the 13,000 saved before the rename.
                Assert.Contains("text 127,22 13,000万", parts[3]);
                // はじめからやり直す asks with the new name; はい starts the map anew.
                o = run.Run(MENU + ";key left;key select;frames 3;screen;tap 192 126;frames 100;screen");
                parts = o.Split("form ");
                Assert.Contains("text 117,54 みなみ駅を最初から", parts[1]);
                Assert.StartsWith("GameForm 2", parts[2]);
                // Restarting brings the money back to the opening 3,000.
                Assert.Contains("text 143,22 3,000万", parts[2]);
            }
        }

        [Fact]
        public void PaidRestartOfASavedMapTakesItsCoinsAndStartsItAnew() {
            // Debug row 22 opens map select in the game; its 決定 opens the map's menu.
            string mapSelect = ";key 0;frames 2" + string.Concat(Enumerable.Repeat(";key down", 22)) + ";key select;frames 5";
            // The menu's select (saving the map left, whose 了解 closes it) loads the map chosen.
            const string LOAD = ";tap 118 226;frames 10;key select;frames 30;key select;frames 60";
            using (GameRun run = new GameRun()) {
                // Rows 13 (every map opened), 15 (coins +20), 22: map 1 started; back to map 0 by つづきから
                // after 13,000 on map 1 (row 14); then map 1's menu: its billing answers unpaid, so
                // はじめから is offered for 20 coins, which はい pays.
                string o = run.Run(NEW_GAME + ";key 0;frames 2" + string.Concat(Enumerable.Repeat(";key down", 13))
                    + ";key select;key down;key down;key right;key right" + string.Concat(Enumerable.Repeat(";key down", 7)) + ";key select;frames 5"
                    + ";key right;frames 10" + LOAD + DEBUG_MONEY + ";key right" + string.Concat(Enumerable.Repeat(";key down", 8)) + ";key select;frames 5"
                    + ";key left;frames 10" + LOAD + mapSelect + ";key right;frames 10;tap 118 226;frames 10;screen"
                    + ";key left;key select;frames 3;tap 192 126;frames 30;key select;frames 60;screen", debug: true);
                string[] parts = o.Split("form ");
                // The parts are counted from the end because only the last two screens are
                // checked: the menu, and the game after paying.
                Assert.Contains("text 40,24 20で\ntext 40,42 やり直す\ntext 120,32 つづきから", parts[parts.Length - 2]);
                // The menu shows 20 at 207,17, the coins added by debug row 15; after paying, the
                // game shows 0 at 223,37.
                Assert.Contains("text 207,17 20\n", parts[parts.Length - 2]);
                Assert.StartsWith("GameForm 2", parts[parts.Length - 1]);
                Assert.Contains("text 143,22 3,000万", parts[parts.Length - 1]);
                Assert.Contains("text 223,37 0\n", parts[parts.Length - 1]);
            }
        }
    }

    // Autosave and the slot's recovery: apart again, to run beside the others.
    public class BootSaveTests {
        const string TITLE = BootTests.TITLE;
        const string NEW_GAME = BootTests.NEW_GAME;

        [Fact]
        public void TheDailyAutosaveWritesTheSlotThatTheNextStartContinues() {
            using (GameRun run = new GameRun()) {
                // Debug fast-forward (key 4) through the first day; the news it brings is closed.
                string days = string.Concat(Enumerable.Repeat(";hold 4 100;tap 189 253;frames 3", 5));
                run.Run(NEW_GAME + days, debug: true);
                // No save was asked for, so the next start can continue into the game only because
                // the autosave wrote the slot.
                Assert.Contains("form GameForm 2", run.Run(TITLE + ";tap 120 258;frames 100;screen"));
            }
        }

        [Fact]
        public void BrokenSlotIsRecoveredFromItsMirrorOrPreferenceElseTheLoadFails() {
            using (GameRun run = new GameRun()) {
                run.Run(NEW_GAME + ";key soft1;frames 3");
                // Record 1 holds the slot; with only it broken the game still continues, so its
                // copy in record 23 is used.
                BootTests.Corrupt(run, "rs0/1.dat");
                Assert.Contains("form GameForm 2", run.Run(TITLE + ";tap 120 258;frames 100;screen"));
                // A store left with record 0 only: the slot comes back from its preference.
                foreach (string f in Directory.GetFiles(Path.Combine(run.saveDir_, "rs0")).Where(f => Path.GetFileName(f) != "0.dat")) {
                    File.Delete(f);
                }
                Assert.Contains("form GameForm 2", run.Run(TITLE + ";tap 120 258;frames 100;screen"));
                // With record 1, its mirror 23 and the preference all broken, nothing is left to
                // load from.
                BootTests.Corrupt(run, "rs0/1.dat", "rs0/23.dat", "pref_save0.dat");
                string o = run.Run(TITLE + ";tap 120 258;frames 30;screen");
                Assert.Contains("text 115,62 ロードに失敗しました", o);
                Assert.DoesNotContain("GameForm", o);
            }
        }
    }
}
