// Replacement for the maker's framework (bririlin.unity.util): big-endian reads and writes of numbers, strings and arrays on streams.
using java.io;

namespace bririlin.unity.util {
    public class StreamUtil {
        static long ReadBytes(InputStream stream, int size) {
            long v = 0;
            for (int i = 0; i < size; i++) {
                int b = stream.Read();
                if (b < 0) {
                    throw new System.IO.EndOfStreamException();
                }
                v = (v << 8) | (long)b;
            }
            return v;
        }

        static void WriteBytes(OutputStream stream, long v, int size) {
            for (int i = size - 1; i >= 0; i--) {
                stream.Write((int)((v >> (i * 8)) & 0xff));
            }
        }

        public static int ReadByte(InputStream stream) {
            return (sbyte)ReadBytes(stream, 1);
        }

        public static short ReadShort(InputStream stream) {
            return (short)ReadBytes(stream, 2);
        }

        public static int ReadInt(InputStream stream) {
            return (int)ReadBytes(stream, 4);
        }

        public static long ReadLong(InputStream stream) {
            return ReadBytes(stream, 8);
        }

        public static string ReadString(InputStream stream) {
            int len = ReadInt(stream);
            if (len < 0) {
                return null;
            }
            byte[] buf = new byte[len];
            if (len > 0 && stream.Read(buf, 0, len) != len) {
                throw new System.IO.EndOfStreamException();
            }
            return System.Text.Encoding.UTF8.GetString(buf);
        }

        public static void WriteByte(OutputStream stream, int v) {
            WriteBytes(stream, v, 1);
        }

        public static void WriteShort(OutputStream stream, short v) {
            WriteBytes(stream, v, 2);
        }

        public static void WriteInt(OutputStream stream, int v) {
            WriteBytes(stream, v, 4);
        }

        public static void WriteLong(OutputStream stream, long v) {
            WriteBytes(stream, v, 8);
        }

        public static void WriteString(OutputStream stream, string v) {
            if (v == null) {
                WriteInt(stream, -1);
                return;
            }
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(v);
            WriteInt(stream, buf.Length);
            stream.Write(buf, 0, buf.Length);
        }

        public static void Write(OutputStream stream, byte[] v) {
            stream.Write(v, 0, v.Length);
        }

        /// <summary>
        /// 配列の書き込み (要素数、続いて各要素を size バイトで)
        /// </summary>
        public static void WriteArray(OutputStream stream, System.Array array, int size) {
            WriteInt(stream, array.Length);
            foreach (object v in array) {
                WriteBytes(stream, System.Convert.ToInt64(v), size);
            }
        }

        public static T ReadArray<T>(InputStream stream, int size) where T : class {
            int len = ReadInt(stream);
            System.Type type = typeof(T).GetElementType();
            System.Array array = System.Array.CreateInstance(type, len);
            for (int i = 0; i < len; i++) {
                long v = ReadBytes(stream, size);
                if (size < 8) {
                    v = (v << (64 - size * 8)) >> (64 - size * 8);
                }
                array.SetValue(System.Convert.ChangeType(v, type), i);
            }
            return array as T;
        }
    }
}
