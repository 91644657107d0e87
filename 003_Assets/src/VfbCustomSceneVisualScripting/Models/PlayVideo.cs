using System;
using UnityEngine;
using UnityEngine.Video;

namespace VfbCustomSceneVisualScripting.Models
{
    // Plays the video of the video player.
    [Serializable]
    public class PlayVideo : InteractReaction
    {
        public VideoPlayer videoPlayer;

        /// <summary>
        /// Fixes interactType to PlayVideo, so each serialized entry carries its own kind.
        /// </summary>
        public PlayVideo() : base(InteractType.PlayVideo)
        {
        }
    }
}
