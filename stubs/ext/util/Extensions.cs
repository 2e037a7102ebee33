// Replacement for the maker's framework (ext.util): extension methods (scaled sprite drawing, IsAny, ToVector, ForEach).
using System.Collections.Generic;
using bririlin.unity.ui;
using java.util;

namespace ext.util {
    public static class Extensions {
        /// <summary>
        /// スプライトセットの1フレームを (x, y) に scale % で描く。layer が -1 なら全レイヤー、imgId が -1 以外ならその画像で描く。
        /// </summary>
        internal static void DrawSebFrame(Graphics g, Seb seb, ResourceManager res, int x, int y, int frame, int layer, int scale, int imgId = -1) {
            int max = seb.GetMaxFrame();
            frame = max > 0 ? frame % max : 0;
            ResourceManager mgr = res != null ? res : seb.GetManager();
            for (int l = 0; l < seb.GetLayersNum(); l++) {
                if (layer != -1 && l != layer) {
                    continue;
                }
                int[] s = seb.GetSprite(frame, l);
                int img = imgId != -1 ? imgId : s[1];
                if (img < 0 || img >= mgr.img.Length || mgr.img[img] == null) {
                    continue;
                }
                g.DrawScaledImage(mgr.img[img], x + s[6] * scale / 100, y + s[7] * scale / 100,
                        s[4] * scale / 100, s[5] * scale / 100, s[2], s[3], s[4], s[5]);
            }
        }

        public static void DrawSebScale(this ResourceManager res, Graphics g, int x, int y, int id, int scale) {
            DrawSebFrame(g, res.seb[id], res, x, y, 0, -1, scale);
        }

        public static void DrawSebScale(this ResourceManager res, Graphics g, int x, int y, int id, int frame, int scale) {
            DrawSebFrame(g, res.seb[id], res, x, y, frame, -1, scale);
        }

        public static void DrawSebScaleLine(this ResourceManager res, Graphics g, int x, int y, int id, int frame, int line, int scale) {
            DrawSebFrame(g, res.seb[id], res, x, y, frame, line, scale);
        }

        /// <summary>
        /// スプライトセット id の配置で画像 imgId を描く。anchor (-1 = なし) は 2 = 横中央, 4 = 右, 32 = 縦中央, 64 = 下。
        /// </summary>
        public static void DrawSebImg(this ResourceManager res, Graphics g, int x, int y, int id, int imgId, int frame = 0, int anchor = -1) {
            if (imgId < 0) {
                return;
            }
            Seb seb = res.seb[id];
            if (anchor != -1) {
                int[] s = seb.GetSprite(0, 0);
                x -= (anchor & 2) != 0 ? s[4] / 2 : (anchor & 4) != 0 ? s[4] : 0;
                y -= (anchor & 32) != 0 ? s[5] / 2 : (anchor & 64) != 0 ? s[5] : 0;
            }
            DrawSebFrame(g, seb, res, x, y, frame, -1, 100, imgId);
        }

        public static bool IsAny(this int value, params int[] values) {
            return System.Array.IndexOf(values, value) >= 0;
        }

        public static Vector ToVector<T>(this IEnumerable<T> items) {
            Vector v = new Vector();
            foreach (T item in items) {
                v.Add(item);
            }
            return v;
        }

        public static void ForEach<T>(this IEnumerable<T> items, System.Action<T> action) {
            foreach (T item in items) {
                action(item);
            }
        }
    }
}
