// Replacement for the maker's framework (bririlin.unity.io): named files under $GAME_SAVE_DIR; a missing file reads as empty placeholder bytes.
using System.IO;

namespace bririlin.unity.io
{
    public class Storage
    {
        // area: the storage area number, one folder each; the art packs (load.dat) are not
        // shipped, so a missing file gives empty bytes and the caller gets placeholders.
        public static byte[] Read(int area, bool external, string name)
        {
            string path = Path.Combine(RecordStore.SaveDir(), "storage" + area, name);
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }
    }
}
