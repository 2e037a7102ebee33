// Replacement for the maker's framework (bririlin.unity.native): the sound player's channel volumes and mutes (channel 0 music, 1 effects); output is silent.
namespace bririlin.unity.native
{
    public class SoundPlayer
    {
        private static SoundPlayer instance_;

        private int[] volumes_ = new int[] { 255, 255 };
        private bool[] mutes_ = new bool[2];

        public static SoundPlayer GetInstance()
        {
            if (instance_ == null) {
                instance_ = new SoundPlayer();
            }
            return instance_;
        }

        // volume 0..255
        public void SetVolume(int channel, int volume)
        {
            volumes_[channel] = System.Math.Clamp(volume, 0, 255);
        }

        public int GetVolume(int channel)
        {
            return volumes_[channel];
        }

        public void SetMute(int channel, bool mute)
        {
            mutes_[channel] = mute;
        }

        public bool IsMute(int channel)
        {
            return mutes_[channel];
        }
    }
}
