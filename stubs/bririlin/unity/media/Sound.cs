// Replacement for the maker's framework (bririlin.unity.media): a silent sound that keeps its volume, mute, loop, type and play state.
namespace bririlin.unity.media
{
    public class Sound
    {
        public const int STATE_NONE = 0;
        public const int STATE_READY = 1;
        public const int STATE_PLAY = 2;
        public const int STATE_END = 3;

        public const int TYPE_BGM = 0;
        public const int TYPE_SE = 1;

        private int state_ = STATE_READY;
        private int loop_;
        private int soundType_ = TYPE_SE;
        private int volume_ = 255;
        private bool mute_;

        public Sound()
        {
        }

        // loop: 0 plays once, -1 loops forever.
        public void SetLoop(int loop)
        {
            loop_ = loop;
        }

        public int GetLoop()
        {
            return loop_;
        }

        public void SetSoundType(int type)
        {
            soundType_ = type;
        }

        public int GetSoundType()
        {
            return soundType_;
        }

        public void SetVolume(int volume)
        {
            volume_ = volume;
        }

        public int GetVolume()
        {
            return volume_;
        }

        public void SetMute(bool mute)
        {
            mute_ = mute;
        }

        public bool IsMute()
        {
            return mute_;
        }

        // The sound has no length: a looping sound keeps playing, any other ends at once.
        public void Play()
        {
            if (state_ != STATE_NONE) {
                state_ = loop_ == -1 ? STATE_PLAY : STATE_END;
            }
        }

        public void Stop()
        {
            if (state_ != STATE_NONE) {
                state_ = STATE_READY;
            }
        }

        public int GetState()
        {
            return state_;
        }

        public void Dispose()
        {
            state_ = STATE_NONE;
        }
    }
}
