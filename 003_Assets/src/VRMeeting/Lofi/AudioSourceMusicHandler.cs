namespace VRMeeting.Lofi
{
    using UnityEngine;

    public class AudioSourceMusicHandler : IMusicHandler
    {
        private AudioSourceMusicController controller;
        private Music nowMusic;

        public override void SetCore(object obj)
        {
            if (obj is AudioSourceMusicController)
            {
                controller = (AudioSourceMusicController)obj;
                // The callback is assigned, not added, so only the last handler given this
                // controller hears that a clip ended.
                controller.OnClipEnded = OnClipEnded;
            }
            else
            {
                Debug.LogError("[AudioSourceMusicHandler][SetCore] core is not AudioSourceMusicController");
            }
        }

        public override void InitMusicAndPlay(Music music)
        {
            // The music is kept even when starting fails, so PlayToBeginning can retry the same
            // track.
            nowMusic = music;
            if (controller == null || music == null)
            {
                Debug.LogError("[AudioSourceMusicHandler][InitMusicAndPlay] controller or music is null");
                return;
            }

            // Clips are looked up by identify, falling back to the title when identify is empty.
            AudioClip clip = controller.FindClip(string.IsNullOrEmpty(music.identify) ? music.title : music.identify);
            if (clip == null)
            {
                Debug.LogError("[AudioSourceMusicHandler][InitMusicAndPlay] clip not found: " + music.title);
                return;
            }

            // With random seek the track starts anywhere in the clip, for example between 0 and
            // 180 s for a 180 s clip.
            float startTime = isRandomSeek ? Random.Range(0f, clip.length) : 0f;
            // The volume is applied before Play, so the track does not start at the previous
            // level.
            controller.SetVolume(volume);
            if (controller.Play(clip, startTime))
            {
                // Status, volume and title are raised only when the clip actually started.
                isPlay = true;
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Play);
                OnMusicVolumeChanged?.Invoke(this, volume);
                OnMusicTitleChanged?.Invoke(this, GetTitle());
            }
        }

        public override void Play()
        {
            base.Play();
            if (controller != null)
            {
                controller.Resume();
            }
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Play);
            OnMusicVolumeChanged?.Invoke(this, volume);
        }

        public override void Pause()
        {
            base.Pause();
            if (controller != null)
            {
                controller.Pause();
            }
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Pause);
        }

        public override void Stop()
        {
            base.Stop();
            if (controller != null)
            {
                controller.Stop();
            }
        }

        public override void PlayToBeginning()
        {
            if (nowMusic != null)
            {
                // Random seek is turned off for this one call and then restored, so the track
                // starts at 0 without changing the setting.
                bool wasRandomSeek = isRandomSeek;
                isRandomSeek = false;
                InitMusicAndPlay(nowMusic);
                isRandomSeek = wasRandomSeek;
            }
        }

        public override void SetVolume(int newVolume)
        {
            base.SetVolume(newVolume);
            if (controller != null)
            {
                controller.SetVolume(newVolume);
            }
            OnMusicVolumeChanged?.Invoke(this, volume);
        }

        public override string GetTitle()
        {
            return nowMusic != null ? nowMusic.title : string.Empty;
        }

        public override void OnDestroy()
        {
            if (controller != null)
            {
                // The callback is unhooked first, so a clip that ends after destruction does not
                // call into this handler.
                controller.OnClipEnded = null;
            }
            base.OnDestroy();
        }

        private void OnClipEnded()
        {
            // The flag is cleared before OnMusicEnded, so a listener that starts the next track is
            // not overwritten afterwards.
            isPlay = false;
            OnMusicEnded?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
