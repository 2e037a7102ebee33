// Replacement for the maker's framework (bririlin.unity.native): the device plugin; preferences are files under $GAME_SAVE_DIR.
using System.IO;
using bririlin.unity.io;

namespace bririlin.unity.native
{
    public class BririlinPlugin
    {
        private static readonly object lock_ = new object();

        private static string PrefPath(string key)
        {
            return Path.Combine(RecordStore.SaveDir(), "pref_" + key + ".dat");
        }

        // null when the key was never stored.
        public static byte[] GetPreference(string key)
        {
            lock (lock_) {
                string path = PrefPath(key);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public static void PutPreference(string key, byte[] data)
        {
            lock (lock_) {
                File.WriteAllBytes(PrefPath(key), data ?? new byte[0]);
            }
        }

        // This host runs no other phone apps, so no package is installed.
        public static bool IsInstalledApplication(string packageName)
        {
            return false;
        }

        // The renderer draws no pixels here, so drawing never strains the device.
        public static bool IsWeakDrawDevice()
        {
            return false;
        }
    }
}
