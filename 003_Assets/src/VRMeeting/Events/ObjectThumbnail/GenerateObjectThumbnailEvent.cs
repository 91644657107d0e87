using System;
using UnityEngine;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.Events.ObjectThumbnail
{
    public class GenerateObjectThumbnailEvent
    {
        public readonly IThumbnailCapturable target;
        /// <summary>
        /// Null unless given, because the constructor defaults it. Handlers must check it before
        /// invoking.
        /// </summary>
        public readonly Action<Texture2D> onTextureGenerated;

        public GenerateObjectThumbnailEvent(IThumbnailCapturable inTarget, Action<Texture2D> inOnTextureGenerated = null)
        {
            target = inTarget;
            onTextureGenerated = inOnTextureGenerated;
        }
    }
}
