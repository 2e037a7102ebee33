using System;
using System.Linq;
using Xunit;

namespace Game.Tests {
    public class ShopTests {
        // few game frames, so the first map's rented shop has no tenant application yet (the first comes after 120
        // ticks, and under load the game runs up to two ticks a frame) and selecting it shows its info
        const string GAME = "frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 40";
        // main menu item tab → shop select
        const string SHOPS = GAME + ";tap 12 175;frames 20;tap 57 109;frames 5;key select;frames 5";
        const string COIN_SHOP = SHOPS + ";tap 160 130;frames 3;key select;frames 5";
        const string ITEM_BOX = GAME + ";tap 12 175;frames 20;key select;frames 5";
        // the item box's use button, and the first map's ticket gate and shop (one cell left of the gate) on the first view
        const string USE = "tap 118 300";
        const string GATE = "tap 180 80";
        const string SHOP = "tap 110 80";
        // the shop once a tap on the gate has centred the view on it (a tap places the map cursor the same under load,
        // where held keys move it twice as far as the game doubles its updates)
        const string SHOP_BY_GATE = "tap 60 180";

        static string[] Screens(string output) {
            return ("\n" + output).Split("\nform ").Skip(1).ToArray();
        }

        static int Count(string output, string s) {
            return output.Split(s).Length - 1;
        }

        [Fact]
        public void ItemShopSellsTodaysItemsForPointsAndRefusesWhenPointsAndCoinsRunShort() {
            using (GameRun run = new GameRun()) {
                string[] s = Screens(run.Run(SHOPS + ";key select;frames 5;key select;frames 5;key up;key select;frames 5;screen"
                        + ";frames 40;key select;frames 5;key select;frames 10;screen;key select;frames 3;key select;frames 5;screen"));
                Assert.Equal(DateTime.Now.DayOfWeek == DayOfWeek.Saturday, s[0].Contains("土曜のコイン袋"));
                Assert.Contains("おこづかい を購入した", s[0]);
                Assert.Contains("現在 4個", s[0]);
                Assert.Contains("ポイントが足りません", s[1]);
                Assert.Contains("コインが足りません", s[2]);
                Assert.DoesNotContain("を購入した", s[2]);
            }
        }

        [Fact]
        public void ItemBoxUseSpendsStockAndGrantsWhatTheItemTypeGives() {
            using (GameRun run = new GameRun()) {
                string[] s = Screens(run.Run(ITEM_BOX + ";" + USE + ";frames 5;screen;frames 40;key select;frames 80;" + USE + ";frames 3;screen"
                        + ";frames 45;key select;frames 5;tap 183 99;frames 2;" + USE + ";frames 5;screen;frames 45;key select;frames 80"
                        + ";tap 30 139;frames 2;" + USE + ";frames 5;screen;frames 45;key select;frames 80"
                        + ";tap 150 99;frames 2;" + USE + ";frames 5;screen;key up;key select;frames 5;screen"));
                Assert.Contains("万円を手に入れました！", s[0]);
                Assert.Contains("アイテムがありません。", s[1]);
                Assert.Contains("」を建てられる", s[2]); // a long facility name wraps the message's end
                Assert.Contains("コインを", s[3]);
                Assert.Contains("所持 2個", s[4]);
                Assert.Equal(2, Count(s[5], "車両「"));
            }
        }

        [Fact]
        public void LevelUpTicketLevelsOnlyAFacilityChosenOnTheMap() {
            using (GameRun run = new GameRun()) {
                // the shop's level-up event (kind 7) shows the raised values, then the shop's info
                string[] s = Screens(run.Run(ITEM_BOX + ";tap 117 99;frames 2;" + USE + ";frames 5;screen"
                        + ";" + GATE + ";frames 3;key select;frames 3;screen;" + SHOP_BY_GATE + ";frames 3;key select;frames 45;screen;key select;frames 5;screen"));
                Assert.Contains("レベルアップする施設をタッチしてください", s[0]);
                Assert.Contains("この施設には使えません", s[1]);
                Assert.Contains("text 118,168 売店がLv2になりました！", s[2]);
                Assert.Contains("text 130,188 在庫", s[2]);
                Assert.Contains("text 220,188 +5", s[2]);
                Assert.Contains("text 8,287 売店", s[3]);
                Assert.Contains("在庫 20/25", s[3]);
            }
        }

        [Fact]
        public void EquipmentFromTheItemBoxGoesOnTheFacility() {
            using (GameRun run = new GameRun()) {
                string[] s = Screens(run.Run(GAME + ";" + SHOP + ";frames 3;tap 199 295;frames 10;tap 20 135;frames 2;key select;frames 45;key select;frames 5"
                        + ";tap 118 254;frames 10;screen"));
                Assert.Contains("高級ショーケース をセット", s[0]);
                Assert.Contains("+10%", s[0]);
            }
        }

        [Fact]
        public void CoinShopSellsCoinsForMoneyUntilTheMoneyRunsShort() {
            using (GameRun run = new GameRun()) {
                string[] s = Screens(run.Run(COIN_SHOP + ";tap 20 170;frames 2;key select;frames 5;screen"
                        + ";frames 40;key select;frames 5;key select;frames 10;screen"));
                Assert.Contains("コイン50枚 を購入した", s[0]);
                Assert.Contains("現在 50枚", s[0]);
                Assert.Contains("お金が足りません", s[1]);
                Assert.DoesNotContain("を購入した", s[1]);
            }
        }

        [Fact]
        public void HighSpeedModeOffersRentalAndPurchaseBothRefusedWithoutCoins() {
            using (GameRun run = new GameRun()) {
                // the main menu's speed button (no coins: the subscription's billing answers unpaid); レンタル for 20
                // coins; then 購入 and はい for 500 coins
                string[] s = Screens(run.Run(GAME + ";tap 220 340;frames 10;tap 218 106;frames 3;screen;key select;frames 3;key select;frames 5;screen"
                        + ";key select;frames 3;tap 218 106;frames 3;key right;key select;frames 3;screen;key right;key select;frames 5;screen"));
                Assert.Contains("高速モードを使うには", s[0]);
                Assert.Contains("コインが足りません", s[1]);
                Assert.Contains("高速モードを購入しますか?", s[2]);
                Assert.Contains("コインが足りません", s[3]);
            }
        }

        [Fact]
        public void FollowAndReviewOpenTheirAddressesAndRewardOnce() {
            using (GameRun run = new GameRun()) {
                string output = run.Run(COIN_SHOP + ";tap 170 240;frames 2;key select;frames 5;screen;frames 45;key select;frames 5"
                        + ";tap 170 240;frames 2;key select;frames 5;screen"
                        + ";tap 40 240;frames 2;key select;frames 45;screen;frames 45;key select;frames 5"
                        + ";tap 40 240;frames 2;key select;frames 45;screen");
                string[] s = Screens(output);
                Assert.Contains("コインを5枚手に入れました！", s[0]);
                Assert.DoesNotContain("手に入れました", s[1]);
                Assert.Contains("コインを10枚手に入れました！", s[2]);
                Assert.DoesNotContain("手に入れました", s[3]);
                Assert.Equal(2, Count(output, "browser https://twitter.com/example_studio"));
                Assert.Equal(1, Count(output, "browser amzn://apps/android?p=jp.example.station"));
            }
        }

        [Fact]
        public void AdDialogShopCodeAndCaptureRunOffline() {
            using (GameRun run = new GameRun()) {
                // はい starts the 24 hours of ads, counted down on the cell.
                string[] s = Screens(run.Run(COIN_SHOP + ";tap 170 175;frames 2;key select;frames 5;screen;key right;key select;frames 45;screen"
                        + ";key soft1;CODE123;frames 30;screen;key select;frames 5;tap 40 110;frames 2;key select;frames 5;screen"));
                Assert.Contains("広告を表示しますか？", s[0]);
                Assert.Contains("text 170,201 残り 23時間59分", s[1]);
                Assert.Contains("ｼｮｯﾌﾟｺｰﾄﾞを確認できませんでした", s[2]);
                Assert.StartsWith("GameForm", s[3]);
                Assert.Contains("text 132,346 撮影", s[3]);
            }
        }
    }
}
