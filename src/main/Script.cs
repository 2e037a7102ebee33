namespace main
{
    // AppData.ExecuteScript の命令 {種類, 引数...}
    public class Script
    {
        public enum Type
        {
            Message = 0,        // {0, イベントメッセージID, 画面の引数...}
            Money = 1,          // {1, 額}
            Point = 2,          // {2, ポイント}
            Coin = 3,           // {3, 枚数}
            Population = 4,     // {4, 人数}
            OpenMenu = 5,       // {5, メニュー}
            Item = 6,           // {6, アイテムID, 個数}
            Chara = 7,          // {7, キャラID}
            Event = 8,          // {8, イベントID}
            DelayEvent = 9,     // {9, イベントID}
            Ad = 10,            // {10} 24時間の広告を始める
            News = 15,          // {15, ニュースID}
            Route = 18,         // {18, 路線ID}
            Research = 27,      // {27, 研究ID}
            Car = 28,           // {28, 車両ID, ニュースID}
            Chip = 29,          // {29, 施設ID, ニュースID}
            TownLevel = 30,     // 条件 {30, レベル}
            ItemTypeNum = 31,   // 条件 {31, 種類数}
            ItemNum = 32,       // 条件 {32, アイテムID, 個数}
        }
    }
}
