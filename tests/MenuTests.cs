using Xunit;

namespace Game.Tests {
    public class MenuTests {
        const string TO_GAME = "frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 100;";
        // Main menu, info tab (3).
        const string INFO_TAB = "key soft2;frames 5;tap 16 208;frames 3;";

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
    }
}
