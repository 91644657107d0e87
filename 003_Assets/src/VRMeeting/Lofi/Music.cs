using System;
using UnityEngine;

namespace VRMeeting.Lofi
{
    /// <summary>
    /// One track of the lo-fi playlist: where it is played from (YouTube page, QQ page, media file, audio source) and its handler
    /// </summary>
    [Serializable]
    public class Music
    {
        public enum MusicType
        {
            None,
            Auto,
            YouTube,
            QQ,
            MediaPlayer,
            AudioSource,

            // older name of YouTube
            YOUTUBE = YouTube,
        }

        public long id;
        public string title;
        public string url;
        [SerializeField]
        private MusicType type = MusicType.Auto;
        [SerializeField]
        private string youTubeVId;
        [SerializeField]
        private string qqVId;

        /// <summary>
        /// Part of the file name that identifies the default track among the uploaded files
        /// </summary>
        public string identify;
        public string azureFileName;
        public string underFolder;

        /// <summary>
        /// The handler is not saved with the track, so it is null after deserialization until
        /// SetMusicHandler runs again.
        /// </summary>
        [NonSerialized]
        private IMusicHandler musicHandler;

        public MusicType Type { get { return type; } set { type = value; } }
        /// <summary>
        /// These getters never return null; an unset id reads as an empty string.
        /// </summary>
        public string YouTubeVId { get { return youTubeVId ?? string.Empty; } set { youTubeVId = value; } }
        public string QQVId { get { return qqVId ?? string.Empty; } set { qqVId = value; } }

        public IMusicHandler GetMusicHandler()
        {
            return musicHandler;
        }

        public void SetMusicHandler(IMusicHandler handler)
        {
            musicHandler = handler;
        }
    }
}
