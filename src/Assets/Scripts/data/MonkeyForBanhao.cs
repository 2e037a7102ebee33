namespace Assets.Scripts.data
{
	/// <summary>Marks for the licensed (版号) build: whether the save store was created at first launch.</summary>
	public class MonkeyForBanhao
	{
		public static bool IsCreateRecordStoreOK = false;
	}
}
