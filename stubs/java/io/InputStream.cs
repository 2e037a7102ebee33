// Replacement for the maker's framework (java.io): the byte input streams the code reads saves and data through.
namespace java.io {
    public abstract class InputStream {
        public abstract int Read();

        public virtual int Read(byte[] buf) {
            return Read(buf, 0, buf.Length);
        }

        public virtual int Read(byte[] buf, int off, int len) {
            int n = 0;
            for (; n < len; n++) {
                int b = Read();
                if (b < 0) {
                    return n == 0 ? -1 : n;
                }
                // Unlike Java, which checks off and len before reading, a bad index fails here
                // only after Read() has already consumed the byte.
                buf[off + n] = (byte)b;
            }
            return n;
        }

        public virtual long Skip(long n) {
            long i = 0;
            for (; i < n && Read() >= 0; i++) {
            }
            return i;
        }

        public virtual int Available() {
            return 0;
        }

        public virtual void Close() {
        }
    }

    public class ByteArrayInputStream : InputStream {
        protected byte[] buf_;
        protected int pos_;
        protected int count_;

        public ByteArrayInputStream(byte[] buf) : this(buf, 0, buf.Length) {
        }

        public ByteArrayInputStream(byte[] buf, int offset, int length) {
            buf_ = buf;
            pos_ = offset;
            count_ = System.Math.Min(offset + length, buf.Length);
        }

        public override int Read() {
            return pos_ < count_ ? buf_[pos_++] : -1;
        }

        public override int Read(byte[] buf, int off, int len) {
            if (pos_ >= count_) {
                return -1;
            }
            int n = System.Math.Min(len, count_ - pos_);
            System.Array.Copy(buf_, pos_, buf, off, n);
            pos_ += n;
            return n;
        }

        public override long Skip(long n) {
            long k = System.Math.Max(0, System.Math.Min(n, count_ - pos_));
            pos_ += (int)k;
            return k;
        }

        public override int Available() {
            return count_ - pos_;
        }
    }
}
