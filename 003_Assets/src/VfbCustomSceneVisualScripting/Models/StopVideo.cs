using System;
using UnityEngine;
using UnityEngine.Video;

namespace VfbCustomSceneVisualScripting.Models
{
    // Stops the video of the video player.
    [Serializable]
    public class StopVideo : InteractReaction
    {
        public VideoPlayer videoPlayer;

        /// <summary>
        /// Fixes interactType to StopVideo, so each serialized entry carries its own kind.
        /// </summary>
        public StopVideo() : base(InteractType.StopVideo)
        {
        }
    }
}
