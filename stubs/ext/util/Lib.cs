// Replacement for the maker's framework (ext.util): drawing helpers over Graphics, random numbers, time units, arrays and their byte forms.
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.io;
using java.lang;
using java.util;

namespace ext.util {
    public class Lib {
        public const int ANCHOR_HEIGHT_CENTER = 32;

        /// ゲーム内時間 (1日 86400 秒) が 1 フレームで進む秒数
        public const int SECONDS_PER_FRAME = 6;

        public static readonly int BLACK = Graphics.GetColorOfRGB(0, 0, 0);
        public static readonly int WHITE = Graphics.GetColorOfRGB(255, 255, 255);

        static readonly System.Random random_ = new System.Random();
        static readonly List<ResourceManager> lifeImages_ = new List<ResourceManager>();

        // ---------------------------------------------------------------- 色と描画

        public static int GetColorOfRGB(int r, int g, int b) {
            return Graphics.GetColorOfRGB(r, g, b);
        }

        /// 0xAARRGGBB の2色を rate/max で混ぜる
        static int MixColor(int c1, int c2, int rate, int max) {
            if (max <= 0) {
                return c1;
            }
            int c = 0;
            for (int s = 0; s < 32; s += 8) {
                int a = (c1 >> s) & 0xff;
                int b = (c2 >> s) & 0xff;
                c |= (a + (b - a) * rate / max) << s;
            }
            return c;
        }

        /// <summary>
        /// 矩形を塗る。色が1つなら塗りつぶし、複数なら外側から1ドットずつの枠線で、最後の色で内側を塗る。
        /// </summary>
        public static void FillBox(Graphics g, int x, int y, int w, int h, params int[] colors) {
            int n = colors.Length - 1;
            for (int i = 0; i < n; i++) {
                g.SetColor(colors[i]);
                g.DrawRect(x + i, y + i, w - 1 - i * 2, h - 1 - i * 2);
            }
            g.SetColor(colors[n]);
            g.FillRect(x + n, y + n, w - n * 2, h - n * 2);
        }

        public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h, int alpha = 128) {
            g.SetRenderMode(1, alpha);
            g.SetColor(color);
            g.FillRect(x, y, w, h);
            g.SetRenderMode();
        }

        /// <summary>
        /// 縦のグラデーション。step ドットごとの帯で c1 から c2 へ。
        /// </summary>
        public static void FillGradationRectV(Graphics g, int x, int y, int w, int h, int c1, int c2, int step) {
            step = System.Math.Max(1, step);
            for (int i = 0; i < h; i += step) {
                g.SetColor(MixColor(c1, c2, i, h - 1));
                g.FillRect(x, y + i, w, System.Math.Min(step, h - i));
            }
        }

        /// 枠 border、内側は top から bottom へのグラデーション
        public static void FillGradationRect2(Graphics g, int x, int y, int w, int h, int border, int top, int bottom) {
            g.SetColor(border);
            g.DrawRect(x, y, w - 1, h - 1);
            FillGradationRectV(g, x + 1, y + 1, w - 2, h - 2, top, bottom, 1);
        }

        /// 枠 border、内枠 inner、内側は top から bottom へのグラデーション
        public static void FillGradationRect3(Graphics g, int x, int y, int w, int h, int border, int inner, int top, int bottom) {
            g.SetColor(border);
            g.DrawRect(x, y, w - 1, h - 1);
            FillGradationRect2(g, x + 1, y + 1, w - 2, h - 2, inner, top, bottom);
        }

        public static int StringWidth(Graphics g, string str) {
            return g.GetFont(null).StringWidth(str);
        }

        /// <summary>
        /// 矩形 (x, y, w, h) の中に anchor (2 = 横中央, 4 = 右, 32 = 縦中央, 64 = 下) で文字列を書く。改行で複数行、行間 space。
        /// </summary>
        public static void DrawString2(Graphics g, string str, int x, int y, int w, int h, int anchor, int space = 0) {
            string[] lines = str.Split('\n');
            int lh = g.GetFont(null).GetHeight() + space;
            int th = lh * lines.Length - space;
            int tx = (anchor & 2) != 0 ? x + w / 2 : (anchor & 4) != 0 ? x + w : x;
            int ty = (anchor & 32) != 0 ? y + (h - th) / 2 : (anchor & 64) != 0 ? y + h - th : y;
            for (int i = 0; i < lines.Length; i++) {
                g.DrawString(lines[i], tx, ty + i * lh, anchor & 6);
            }
        }

        public static void DrawTextBox(Graphics g, string text, int textColor, int x, int y, int w, int h, int[] colors) {
            FillBox(g, x, y, w, h, colors);
            g.SetColor(textColor);
            g.DrawString(text, x + w / 2, y + h / 2, 34);
        }

        /// 左寄せの DrawTextBox
        public static void DrawTextBox2(Graphics g, string text, int textColor, int x, int y, int w, int h, int[] colors) {
            FillBox(g, x, y, w, h, colors);
            g.SetColor(textColor);
            g.DrawString(text, x + 3, y + h / 2, 32);
        }

        /// 色の箱のボタン。文字は中央から textOffsetY 下げる
        public static void DrawButtonBox(Graphics g, string text, int x, int y, int w, int h, int textColor, int textOffsetY, int[] colors) {
            FillBox(g, x, y, w, h, colors);
            g.SetColor(textColor);
            g.DrawString(text, x + w / 2, y + h / 2 + textOffsetY, 34);
        }

        /// 枠 frameColor の中に rate (%) の長さの棒
        public static void DrawGauge(Graphics g, int x, int y, int w, int h, int rate, int barColor, int frameColor) {
            g.SetColor(frameColor);
            g.DrawRect(x, y, w - 1, h - 1);
            int bw = (w - 2) * System.Math.Max(0, System.Math.Min(100, rate)) / 100;
            if (bw > 0) {
                g.SetColor(barColor);
                g.FillRect(x + 1, y + 1, bw, h - 2);
            }
        }

        /// スプライトセットの1フレームを並べて矩形を敷き詰める
        public static void DrawRepeatSeb(Graphics g, Seb seb, int x, int y, int w, int h) {
            int[] s = seb.GetSprite(0, 0);
            if (s[4] <= 0 || s[5] <= 0) {
                return;
            }
            for (int ty = y; ty < y + h; ty += s[5]) {
                for (int tx = x; tx < x + w; tx += s[4]) {
                    Extensions.DrawSebFrame(g, seb, null, tx, ty, 0, -1, 100);
                }
            }
        }

        /// スプライトセット id のフレーム frame の、line 番目のレイヤーだけを描く
        public static void DrawSebLine(Graphics g, ResourceManager res, int x, int y, int id, int frame, int line) {
            Extensions.DrawSebFrame(g, res.seb[id], null, x, y, frame, line, 100);
        }

        public static int MeasureNumImageWidth(long value, int imgId) {
            int digits = JString.ValueOf(System.Math.Abs(value)).Length + (value < 0 ? 1 : 0);
            return digits * (main.AppData.GetInstance().resCom_.img[imgId].GetWidth() / 10);
        }

        /// <summary>
        /// 大きさ (w, h) の物を領域 (ax, ay, aw, ah) に anchor で置く左上座標。
        /// </summary>
        public static int[] GetAnchorPos(int w, int h, int ax, int ay, int aw, int ah, int anchor) {
            int x = (anchor & 2) != 0 ? ax + (aw - w) / 2 : (anchor & 4) != 0 ? ax + aw - w : ax;
            int y = (anchor & 32) != 0 ? ay + (ah - h) / 2 : (anchor & 64) != 0 ? ay + ah - h : ay;
            return new int[] { x, y };
        }

        /// ゲーム画面の中央に置く左上座標
        public static int[] GetAnchorPos(int w, int h) {
            surface.GameView view = surface.GameView.GetInstance();
            return GetAnchorPos(w, h, 0, 0, view.GetGameWidth(), view.GetGameHeight(), 34);
        }

        public static void SetOffsetPos(Graphics g, int x, int y) {
            g.SetOrigin(x, y);
        }

        // ---------------------------------------------------------------- 画像とメモリ

        /// 常駐させるリソース (AllUnuseImage で解放しない)
        public static void AddLifeImage(ResourceManager res) {
            lock (lifeImages_) {
                if (!lifeImages_.Contains(res)) {
                    lifeImages_.Add(res);
                }
            }
        }

        /// 常駐以外の画像を使わなくなったものとして解放する (置き換えの画像は GC で回収される)
        public static void AllUnuseImage() {
            GC();
        }

        public static void UnloadUnusedAssets() {
            GC();
        }

        public static void GC() {
            JSystem.Gc();
        }

        public static void Gc() {
            JSystem.Gc();
        }

        public static void Log(string s) {
            bririlin.unity.util.Log.Println(s);
        }

        public static void OpenAmazonStoreBrowser(string packageName, string asin, string tag) {
            Canvas.OpenBrowser("amzn://apps/android?p=" + packageName + "&asin=" + asin + "&t=" + tag);
        }

        // ---------------------------------------------------------------- 乱数

        /// 0 以上 n 未満
        public static int Random(int n) {
            lock (random_) {
                return n <= 0 ? 0 : random_.Next(n);
            }
        }

        /// min 以上 max 以下
        public static int Random(int min, int max) {
            return min + Random(max - min + 1);
        }

        /// 確率 percent % で true
        public static bool Hits(int percent) {
            return Random(100) < percent;
        }

        /// 1/n の確率で a、それ以外は b
        public static int Choose(int n, int a, int b) {
            return Random(n) == 0 ? a : b;
        }

        public static T RandomElement<T>(IList<T> list) {
            return list[Random(list.Count)];
        }

        // ---------------------------------------------------------------- 時間 (ゲーム内時間は秒)

        public static int ConvertFrameToTime(int frame) {
            return frame * SECONDS_PER_FRAME;
        }

        public static int ConvertTimeToMinute(int time) {
            return time / 60;
        }

        public static int ConvertTimeToHour(int time) {
            return time / 3600;
        }

        public static int ConvertHourToTime(int hour) {
            return hour * 3600;
        }

        // ---------------------------------------------------------------- 配列

        public static int Min(int a, int b) {
            return a < b ? a : b;
        }

        public static int Max(int a, int b) {
            return a > b ? a : b;
        }

        public static int Sum(int[] array) {
            int sum = 0;
            foreach (int v in array) {
                sum += v;
            }
            return sum;
        }

        /// [start, end) で value に等しい要素の数 (end = -1 は最後まで)
        public static int Count(int[] array, int value, int start, int end) {
            int n = 0;
            for (int i = start; i < (end < 0 ? array.Length : end); i++) {
                if (array[i] == value) {
                    n++;
                }
            }
            return n;
        }

        public static int Search(int[] array, int value) {
            return System.Array.IndexOf(array, value);
        }

        public static bool CheckLength(System.Array array, int index) {
            return array != null && index >= 0 && index < array.Length;
        }

        public static void InitArray(int[] array, int value) {
            for (int i = 0; i < array.Length; i++) {
                array[i] = value;
            }
        }

        public static int[] CreateIntArray(int n, int value) {
            return CreateArray<int>(n, value);
        }

        public static T[] CreateArray<T>(int n, T value) {
            T[] a = new T[n];
            for (int i = 0; i < n; i++) {
                a[i] = value;
            }
            return a;
        }

        public static T[] CreateArray<T>(int n, System.Func<T> create) {
            T[] a = new T[n];
            for (int i = 0; i < n; i++) {
                a[i] = create();
            }
            return a;
        }

        public static T[][] CreateDoubleArray<T>(int n1, int n2, T value) {
            return CreateArray<T[]>(n1, () => CreateArray<T>(n2, value));
        }

        public static long[][][] CreateLongTripleArray(int n1, int n2, int n3, long value) {
            return CreateArray<long[][]>(n1, () => CreateDoubleArray<long>(n2, n3, value));
        }

        public static T[] VectorToArray<T>(Vector v) {
            T[] array = new T[v.Size()];
            for (int i = 0; i < array.Length; i++) {
                array[i] = (T)v[i];
            }
            return array;
        }

        public static Vector[] CreateVectorArray(int n) {
            return CreateArray<Vector>(n, () => new Vector());
        }

        // ---------------------------------------------------------------- バイト列

        public static void SerializeIntDoubleArray(OutputStream os, int[][] array) {
            StreamUtil.WriteInt(os, array == null ? -1 : array.Length);
            if (array != null) {
                foreach (int[] a in array) {
                    StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
                    if (a != null) {
                        foreach (int v in a) {
                            StreamUtil.WriteInt(os, v);
                        }
                    }
                }
            }
        }

        public static int[][] DeserializeIntDoubleArray(InputStream stream) {
            int n = StreamUtil.ReadInt(stream);
            if (n < 0) {
                return null;
            }
            int[][] array = new int[n][];
            for (int i = 0; i < n; i++) {
                int m = StreamUtil.ReadInt(stream);
                if (m >= 0) {
                    array[i] = new int[m];
                    for (int j = 0; j < m; j++) {
                        array[i][j] = StreamUtil.ReadInt(stream);
                    }
                }
            }
            return array;
        }

        public static byte[] IntArrayToByteArray(int[] array) {
            if (array == null) {
                return null;
            }
            ByteArrayOutputStream bos = new ByteArrayOutputStream();
            foreach (int v in array) {
                StreamUtil.WriteInt(bos, v);
            }
            return bos.ToByteArray();
        }

        /// null または空なら null
        public static int[] ByteArrayToIntArray(byte[] data) {
            if (data == null || data.Length == 0) {
                return null;
            }
            ByteArrayInputStream bis = new ByteArrayInputStream(data);
            int[] array = new int[data.Length / 4];
            for (int i = 0; i < array.Length; i++) {
                array[i] = StreamUtil.ReadInt(bis);
            }
            return array;
        }
    }
}
