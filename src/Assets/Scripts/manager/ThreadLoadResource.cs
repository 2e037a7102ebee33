using System;
using System.Collections.Generic;
using bririlin.unity.io;
using ResourceManager = bririlin.unity.ui.ResourceManager;

namespace Assets.Scripts.manager
{
	/// <summary>
	/// Loads the resource packs of a list ({record id in store 1, option}) into the fields reached
	/// through the registered get and set functions; a pack with a sound loader is loaded by it.
	/// The returned state lists the packs loaded ({id, option} pairs) and is kept in the system save.
	/// </summary>
	public static class ThreadLoadResource
	{
		private static int[][] list_;
		private static Func<int, ResourceManager> get_;
		private static Action<int, ResourceManager> set_;
		private static Dictionary<int, Action<ResourceManager>> soundLoaders_ = new Dictionary<int, Action<ResourceManager>>();

		public static void Init(int[][] list, Func<int, ResourceManager> get, Action<int, ResourceManager> set)
		{
			list_ = list;
			get_ = get;
			set_ = set;
			soundLoaders_.Clear();
		}

		public static void RegistGetFunc(Func<int, ResourceManager> get)
		{
			get_ = get;
		}

		public static void RegistSetFunc(Action<int, ResourceManager> set)
		{
			set_ = set;
		}

		public static void RegistLoadSound(int rsId, Action<ResourceManager> load)
		{
			soundLoaders_[rsId] = load;
		}

		/// <summary>Loads every pack of the list, counting each in cnt (max is raised if the list is longer than planned).</summary>
		public static byte[] Load(byte[] state, ref int cnt, ref int max)
		{
			max = Math.Max(max, cnt + list_.Length);
			List<byte> loaded = new List<byte>();
			foreach (int[] e in list_) {
				int id = e[0];
				ResourceManager old = get_(id);
				if (old != null) {
					old.Dispose();
				}
				ResourceManager res = new ResourceManager(null, null, null, null, null, null, null);
				Action<ResourceManager> sound;
				if (soundLoaders_.TryGetValue(id, out sound)) {
					sound(res);
				} else {
					res.Load(RecordStore.ReadRecord(1, id), 3);
				}
				set_(id, res);
				loaded.Add((byte)id);
				loaded.Add((byte)(e[1] < 0 ? 0 : e[1] >> 8));
				cnt++;
			}
			return loaded.ToArray();
		}
	}
}
