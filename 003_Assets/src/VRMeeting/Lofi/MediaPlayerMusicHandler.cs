/*
 * Plays a music track through a MovieTexture that streams an HLS source. SetCore must run first:
 * it stores the texture and hooks the first-frame, buffering and end events, and every other
 * method uses that texture. InitMusicAndPlay keeps the title and asks the web service for HLS
 * data, sending the room token and the current user's profile id. The JSON reply is parsed into
 * movieHlsData and passed to the stored callback, which points the texture at the stream. Playback
 * starts only when the first frame renders, and status, volume and title changes are reported
 * through the base class events.
 */
namespace VRMeeting.Lofi
{
    using JalveVik;
    using UnityEngine;
    using VRMeeting.Data;

    public class MediaPlayerMusicHandler : IMusicHandler
    {
        /// <summary>
        /// Signature of the continuation that runs after the HLS reply has been parsed;
        /// GetMovieFileHlsData stores one in nowGetHlsDataCallback.
        /// </summary>
        private delegate void OnGetHlsData(MovieHlsData movHlsData);

        private string nowTitle = string.Empty;
        /// <summary>
        /// Last parsed HLS reply; OnAfterGetHlsData reads the stream URL and asset id from this
        /// field.
        /// </summary>
        private MovieHlsData movieHlsData;
        private MovieTexture movieTexture;
        /// <summary>
        /// Only one pending callback is kept, so a second request made before the first reply
        /// arrives replaces the first callback.
        /// </summary>
        private OnGetHlsData nowGetHlsDataCallback;

        public override void SetCore(object obj)
        {
            // Every later method dereferences movieTexture, so a MovieTexture must be supplied
            // here before any of them runs; any other type only logs an error.
            if (obj is MovieTexture)
            {
                MovieTexture movieTexture = (MovieTexture)obj;
                this.movieTexture = movieTexture;
                // Playback is started by the first rendered frame, not by assigning the URL.
                movieTexture.addRenderFirstFrameEvent(OnRenderFisrtFrame);
                movieTexture.OnBufferingChanged = OnBufferingChanged;
                movieTexture.OnVideoEnded = OnVideoEnded;
            }
            else
            {
                Debug.LogError("[MediaPlayerMusicHandler][SetCore] core is not MovieTexture");
            }
        }

        private void OnRenderFisrtFrame()
        {
            Debug.Log("[MediaPlayerMusicHandler][OnRenderFisrtFrame]");
            movieTexture.SetLooping(false);
            movieTexture.Play();
            // Random seek mutes the texture and jumps to a random point within the duration. The
            // stored volume comes back only when OnBufferingChanged reports false, so audio stays
            // silent until buffering ends.
            if (isRandomSeek)
            {
                movieTexture.SetVolume(0);
                movieTexture.Seek(Random.Range(0, movieTexture.GetDuration()), true);
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
            }

            isPlay = true;
            OnMusicVolumeChanged?.Invoke(this, volume);
            OnMusicTitleChanged?.Invoke(this, GetTitle());
        }

        private void OnBufferingChanged(object obj, bool isBuffering)
        {
            Debug.LogFormat("[MusicMediaPlayer][OnBufferingChanged] isBuffering:{0}", isBuffering);
            if (isBuffering)
            {
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
            }
            else
            {
                OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Play);
                movieTexture.SetVolume(volume);
            }
        }

        public override void Pause()
        {
            base.Pause();
            movieTexture.Pause(-1);
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Pause);
            OnMusicVolumeChanged?.Invoke(this, volume);
        }

        public override void Play()
        {
            base.Play();
            movieTexture.Resume();
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Play);
            OnMusicVolumeChanged?.Invoke(this, volume);
        }

        public override void Stop()
        {
            base.Stop();
            movieTexture.Stop();
        }

        public override void SetVolume(int newVolume)
        {
            base.SetVolume(newVolume);
            movieTexture.SetVolume(newVolume);
        }

        public override string GetTitle()
        {
            return nowTitle;
        }

        public override void InitMusicAndPlay(Music music)
        {
            Debug.Log("[MediaPlayerMusicHandler][InitMusicAndPlay]");
            nowTitle = music.title;

            // The reply arrives asynchronously through OnMovieHlsComplete, so Loading is reported
            // immediately and holds until a first frame or a buffering change reports something
            // else.
            GetMovieFileHlsData(music.azureFileName, music.underFolder, OnAfterGetHlsData);
            OnMusicStatusChanged?.Invoke(this, MusicInPersonalSpaceController.Status.Loading);
        }

        public override void PlayToBeginning()
        {
            Debug.Log("[MediaPlayerMusicHandler][PlayToBeginning]");
            // Seeking to zero and then calling Play restarts the current stream without requesting
            // new HLS data.
            movieTexture.Seek(0, false);
            movieTexture.Play();
        }

        private void OnVideoEnded(object sender, System.EventArgs args)
        {
            Debug.Log("[MediaPlayerMusicHandler][OnVideoEnded]");
            OnMusicEnded?.Invoke(this, args);
        }

        private void OnAfterGetHlsData(MovieHlsData movHlsData)
        {
            Debug.Log("[MediaPlayerMusicHandler][OnAfterGetHlsData]");
            movieTexture.SetVideoUrl(movieHlsData.GetHlsFullUrl(), true, movieHlsData.assetInfoId, true);
        }

        private void GetMovieFileHlsData(string inFilename, string inUnderFolder, OnGetHlsData callback)
        {
            Debug.Log("[MediaPlayerMusicHandler::OpenMovieFileHls]");
            FileNameTokenUid fInfo = new FileNameTokenUid
            {
                filepath = inFilename,
                underFolder = inUnderFolder,
                token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token
            };
            // Without a signed-in user, the request still goes out with a fixed uid string after
            // an error is logged.
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                fInfo.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                fInfo.Uid = "1";
            }
            fInfo.PageIndex = 1;
            nowGetHlsDataCallback = callback;
            VrMeetingWebServiceHelper fileSrvHelper = new VrMeetingWebServiceHelper();
            fileSrvHelper.OpenHlsMovieFileRequest(fInfo, OnMovieHlsComplete, OnOpenMovieHlsError);
        }

        private void OnMovieHlsComplete(string inStr)
        {
            Debug.Log("[MediaPlayerMusicHandler][OnMovieHlsComplete] " + inStr);
            movieHlsData = JsonUtility.FromJson<MovieHlsData>(inStr);

            // A null parse result is logged and the method stops, so no video URL is set and
            // listeners stay at Loading.
            if (movieHlsData == null)
            {
                Debug.LogError("Open HLS movie return invalid data : " + inStr);
                return;
            }

            if (nowGetHlsDataCallback != null)
            {
                nowGetHlsDataCallback(movieHlsData);
            }
        }

        private void OnOpenMovieHlsError(string inStr)
        {
            // Errors are only logged and no status event is raised, so listeners keep the Loading
            // state set by InitMusicAndPlay.
            Debug.LogError("[MediaPlayerMusicHandler::OnOpenMovieHlsError: " + inStr);
        }
    }
}
