using System;

namespace VRMeeting.Lofi
{
    /// <summary>
    /// Plays a track with one kind of player; reports status, volume, title and the end of the track
    /// </summary>
    public class IMusicHandler
    {
        /// <summary>
        /// All listeners are dropped in OnDestroy.
        /// </summary>
        public EventHandler<MusicInPersonalSpaceController.Status> OnMusicStatusChanged;
        public EventHandler<int> OnMusicVolumeChanged;
        public EventHandler<string> OnMusicTitleChanged;
        public EventHandler OnMusicEnded;

        /// <summary>
        /// This is the starting volume on the 0 to 100 scale used by SetVolume.
        /// </summary>
        protected int volume = 25;
        protected bool isRandomSeek = false;
        protected bool isPlay = false;

        /// <summary>
        /// The player this handler drives
        /// </summary>
        public virtual void SetCore(object obj) { }

        public virtual void InitMusicAndPlay(Music music) { }
        /// <summary>
        /// The base versions only track isPlay. Overrides call them first and then drive their own
        /// player.
        /// </summary>
        public virtual void Play() { isPlay = true; }
        public virtual void Pause() { isPlay = false; }
        public virtual void Stop() { isPlay = false; }
        public virtual void PlayToBeginning() { }

        /// <summary>
        /// The value is stored as given. AudioSourceMusicController clamps it when applying it.
        /// </summary>
        public virtual void SetVolume(int newVolume)
        {
            volume = newVolume;
        }

        public virtual bool IsPlay()
        {
            return isPlay;
        }

        public virtual string GetTitle()
        {
            return string.Empty;
        }

        /// <summary>
        /// Start the next track at a random position
        /// </summary>
        public virtual void SetIsRandomSeek(bool isRandom)
        {
            isRandomSeek = isRandom;
        }

        public virtual void OnApplicationPaused() { }
        public virtual void OnApplicationQuit() { }

        public virtual void OnDestroy()
        {
            OnMusicStatusChanged = null;
            OnMusicVolumeChanged = null;
            OnMusicTitleChanged = null;
            OnMusicEnded = null;
        }
    }
}
