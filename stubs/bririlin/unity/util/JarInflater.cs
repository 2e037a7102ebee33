// Replacement for the maker's framework (bririlin.unity.util): reads files out of the zip data archive.
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.util {
    public class JarInflater {
        ZipArchive zip_;

        public JarInflater(byte[] data) {
            zip_ = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
        }

        ZipArchiveEntry Find(string name) {
            return zip_ == null ? null : zip_.GetEntry(name);
        }

        /// <summary>
        /// 展開後のサイズ。ファイルがなければ -1。
        /// </summary>
        public int GetSize(string name) {
            ZipArchiveEntry e = Find(name);
            return e == null ? -1 : (int)e.Length;
        }

        public byte[] GetData(string name) {
            ZipArchiveEntry e = Find(name);
            if (e == null) {
                return null;
            }
            using (Stream s = e.Open()) {
                MemoryStream ms = new MemoryStream();
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public void Close() {
            if (zip_ != null) {
                zip_.Dispose();
                zip_ = null;
            }
        }
    }
}
