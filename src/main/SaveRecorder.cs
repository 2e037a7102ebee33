/*
 * Save entry points that pass through to subclass hooks. System saves run under a lock; SaveGame
 * takes no lock and always passes auto as false.
 */
using System;
using bririlin.unity.io;

namespace main
{
    // セーブの入口。書き込み内容とレコード配置 (0:システム 1+slot:スロット 11/12+slot:控え 22/23+slot:写し) は
    // 派生クラスの OnSaveSystem / OnSaveGame が受け持つ
    public abstract class SaveRecorder
    {
        public readonly object SaveSystemLockObj_ = new object();

        public void SaveSystem()
        {
            lock (SaveSystemLockObj_) {
                OnSaveSystem();
            }
        }

        public void SaveGame()
        {
            OnSaveGame(false);
        }

        public abstract void OnSaveSystem();

        public abstract void OnSaveGame(bool auto);
    }
}
