using System;
using System.IO;

namespace Assets.Scripts.data
{
	/// <summary>Copies of the save outside the game's store (the device's external folder; here the save folder).</summary>
	public class MonkeyData
	{
		public static void SaveDataToAndroidExternDir(byte[] data)
		{
			string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			if (string.IsNullOrEmpty(dir)) {
				dir = "save";
			}
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, "extern_save.dat"), data);
		}
	}
}
