// Replacement for the maker's framework (java.io): the byte output streams the code writes saves through.
namespace java.io {
    public abstract class OutputStream {
        public abstract void Write(int b);

        public virtual void Write(byte[] buf) {
            Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Java checks bounds first; this loop writes bytes until an index falls outside buf, then
        /// throws.
        /// </summary>
        public virtual void Write(byte[] buf, int off, int len) {
            for (int i = 0; i < len; i++) {
                Write(buf[off + i]);
            }
        }

        public virtual void Flush() {
        }

        public virtual void Close() {
        }
    }

    public class ByteArrayOutputStream : OutputStream {
        System.IO.MemoryStream buf_ = new System.IO.MemoryStream();

        public override void Write(int b) {
            buf_.WriteByte((byte)b);
        }

        public override void Write(byte[] buf, int off, int len) {
            buf_.Write(buf, off, len);
        }

        public void Reset() {
            buf_.SetLength(0);
        }

        public int Size() {
            return (int)buf_.Length;
        }

        public byte[] ToByteArray() {
            return buf_.ToArray();
        }
    }
}
