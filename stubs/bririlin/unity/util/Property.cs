// Replacement for the maker's framework (bririlin.unity.util): the save record (ints, lngs, strs, bins and sub-records) with its byte form.
using java.io;

namespace bririlin.unity.util {
    public class Property {
        const int MAGIC = 0x50524f50;

        public Property[] pros;
        public int[] ints;
        public long[] lngs;
        public string[] strs;
        public byte[][] bins;

        /// <summary>
        /// 各配列の既定値 (配列の長さが要素数) から作る。P は入れ子の既定値で、複製して持つ。
        /// </summary>
        public Property(Property[] p, int[] i, long[] l, string[] s, byte[][] b) {
            pros = new Property[p == null ? 0 : p.Length];
            for (int k = 0; k < pros.Length; k++) {
                pros[k] = p[k] == null ? null : new Property(p[k].pros, p[k].ints, p[k].lngs, p[k].strs, p[k].bins);
            }
            ints = i == null ? new int[0] : (int[])i.Clone();
            lngs = l == null ? new long[0] : (long[])l.Clone();
            strs = s == null ? new string[0] : (string[])s.Clone();
            bins = new byte[b == null ? 0 : b.Length][];
            for (int k = 0; k < bins.Length; k++) {
                bins[k] = b[k] == null ? null : (byte[])b[k].Clone();
            }
        }

        public byte[] ToByteArray() {
            ByteArrayOutputStream bos = new ByteArrayOutputStream();
            StreamUtil.WriteInt(bos, MAGIC);
            Write(bos);
            byte[] body = bos.ToByteArray();
            StreamUtil.WriteInt(bos, Checksum(body, body.Length));
            return bos.ToByteArray();
        }

        /// <summary>
        /// 読み込み。データにない要素は今の値のまま。壊れたデータは例外。
        /// </summary>
        public void Load(byte[] data) {
            if (data == null || data.Length < 8) {
                throw new System.IO.InvalidDataException("property: no data");
            }
            int n = data.Length - 4;
            int sum = (data[n] << 24) | (data[n + 1] << 16) | (data[n + 2] << 8) | data[n + 3];
            if (sum != Checksum(data, n)) {
                throw new System.IO.InvalidDataException("property: checksum");
            }
            ByteArrayInputStream bis = new ByteArrayInputStream(data, 0, n);
            if (StreamUtil.ReadInt(bis) != MAGIC) {
                throw new System.IO.InvalidDataException("property: header");
            }
            Read(bis);
            if (bis.Available() != 0) {
                throw new System.IO.InvalidDataException("property: trailing data");
            }
        }

        void Write(OutputStream os) {
            StreamUtil.WriteInt(os, ints.Length);
            foreach (int v in ints) {
                StreamUtil.WriteInt(os, v);
            }
            StreamUtil.WriteInt(os, lngs.Length);
            foreach (long v in lngs) {
                StreamUtil.WriteLong(os, v);
            }
            StreamUtil.WriteInt(os, strs.Length);
            foreach (string v in strs) {
                StreamUtil.WriteString(os, v);
            }
            StreamUtil.WriteInt(os, bins.Length);
            foreach (byte[] v in bins) {
                StreamUtil.WriteInt(os, v == null ? -1 : v.Length);
                if (v != null) {
                    StreamUtil.Write(os, v);
                }
            }
            StreamUtil.WriteInt(os, pros.Length);
            foreach (Property v in pros) {
                StreamUtil.WriteByte(os, v == null ? 0 : 1);
                if (v != null) {
                    v.Write(os);
                }
            }
        }

        void Read(InputStream stream) {
            int n = ReadCount(stream);
            for (int i = 0; i < n; i++) {
                int v = StreamUtil.ReadInt(stream);
                if (i < ints.Length) {
                    ints[i] = v;
                }
            }
            n = ReadCount(stream);
            for (int i = 0; i < n; i++) {
                long v = StreamUtil.ReadLong(stream);
                if (i < lngs.Length) {
                    lngs[i] = v;
                }
            }
            n = ReadCount(stream);
            for (int i = 0; i < n; i++) {
                string v = StreamUtil.ReadString(stream);
                if (i < strs.Length) {
                    strs[i] = v;
                }
            }
            n = ReadCount(stream);
            for (int i = 0; i < n; i++) {
                int len = StreamUtil.ReadInt(stream);
                byte[] v = null;
                if (len >= 0) {
                    v = new byte[len];
                    if (len > 0 && stream.Read(v, 0, len) != len) {
                        throw new System.IO.EndOfStreamException();
                    }
                }
                if (i < bins.Length) {
                    bins[i] = v;
                }
            }
            n = ReadCount(stream);
            for (int i = 0; i < n; i++) {
                if (StreamUtil.ReadByte(stream) == 0) {
                    continue;
                }
                Property p = i < pros.Length && pros[i] != null ? pros[i] : new Property(null, null, null, null, null);
                p.Read(stream);
            }
        }

        static int ReadCount(InputStream stream) {
            int n = StreamUtil.ReadInt(stream);
            if (n < 0 || n > stream.Available()) {
                throw new System.IO.InvalidDataException("property: count");
            }
            return n;
        }

        static int Checksum(byte[] data, int length) {
            int sum = 17;
            for (int i = 0; i < length; i++) {
                sum = sum * 31 + data[i];
            }
            return sum;
        }
    }
}
