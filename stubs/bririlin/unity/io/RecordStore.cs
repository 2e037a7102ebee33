// Replacement for the maker's framework (bririlin.unity.io): numbered record stores kept as files under $GAME_SAVE_DIR; store 1 is the packaged data.
using System;
using System.IO;

namespace bririlin.unity.io
{
    public class RecordStore
    {
        private const int PACKAGED_STORE = 1;
        private static readonly object lock_ = new object();

        private int store_;
        private bool closed_;

        private RecordStore(int store)
        {
            store_ = store;
        }

        // Save folder: $GAME_SAVE_DIR, or save/ in the working folder.
        internal static string SaveDir()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
            if (string.IsNullOrEmpty(dir)) {
                dir = "save";
            }
            Directory.CreateDirectory(dir);
            return dir;
        }

        private string StoreDir()
        {
            return Path.Combine(SaveDir(), "rs" + store_);
        }

        private string RecordPath(int rec)
        {
            return Path.Combine(StoreDir(), rec + ".dat");
        }

        public static void CreateRecordStore()
        {
            lock (lock_) {
                Directory.CreateDirectory(new RecordStore(0).StoreDir());
            }
        }

        public static RecordStore OpenRecordStore(int store)
        {
            return new RecordStore(store);
        }

        public static byte[] ReadRecord(int store, int rec)
        {
            RecordStore rs = OpenRecordStore(store);
            try {
                return rs.ReadRecord(rec);
            } finally {
                rs.CloseRecordStore();
            }
        }

        public static void WriteRecord(int store, int rec, byte[] data)
        {
            RecordStore rs = OpenRecordStore(store);
            try {
                rs.WriteRecord(rec, data);
            } finally {
                rs.CloseRecordStore();
            }
        }

        // Records are plain files, so a record carries no bookkeeping bytes.
        public static int GetRecordInfoSize()
        {
            return 0;
        }

        private void CheckOpen()
        {
            if (closed_) {
                throw new InvalidOperationException("record store " + store_ + " is closed");
            }
        }

        public int GetNumRecords()
        {
            CheckOpen();
            lock (lock_) {
                int n = 0;
                while (File.Exists(RecordPath(n))) {
                    n++;
                }
                return n;
            }
        }

        // The packaged store holds the data archive in record 0; its other records are the
        // resource packs, here empty placeholders.
        public byte[] ReadRecord(int rec)
        {
            CheckOpen();
            if (store_ == PACKAGED_STORE) {
                return rec == 0 ? File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "res", "data.zip")) : new byte[0];
            }
            lock (lock_) {
                if (rec < 0 || !File.Exists(RecordPath(rec))) {
                    throw new ArgumentException("invalid record " + rec + " in store " + store_);
                }
                return File.ReadAllBytes(RecordPath(rec));
            }
        }

        public void WriteRecord(int rec, byte[] data)
        {
            CheckOpen();
            if (store_ == PACKAGED_STORE) {
                throw new InvalidOperationException("record store 1 is read-only");
            }
            lock (lock_) {
                if (rec < 0 || rec >= GetNumRecords()) {
                    throw new ArgumentException("invalid record " + rec + " in store " + store_);
                }
                File.WriteAllBytes(RecordPath(rec), data ?? new byte[0]);
            }
        }

        // Adds an empty record; the size is the space the caller plans for it, not a limit.
        public int AddRecord(int size)
        {
            CheckOpen();
            lock (lock_) {
                Directory.CreateDirectory(StoreDir());
                int rec = GetNumRecords();
                File.WriteAllBytes(RecordPath(rec), new byte[0]);
                return rec;
            }
        }

        public int GetSizeAvailable()
        {
            CheckOpen();
            long free = new DriveInfo(Path.GetFullPath(SaveDir())).AvailableFreeSpace;
            return (int)Math.Min(free, int.MaxValue);
        }

        public void CloseRecordStore()
        {
            closed_ = true;
        }
    }
}
