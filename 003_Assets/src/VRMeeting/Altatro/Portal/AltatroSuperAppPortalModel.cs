using System;
using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    // What a super app portal leads to: the target room, or an app / uri to launch, and where the portal opens.
    [Serializable]
    public class AltatroSuperAppPortalModel
    {
        public string RoomId;
        public string RoomToken;
        public string Password;
        public string sceneKey;
        public string LanuncherScene;

        public string IntentPackage;
        public string IntentActivity;
        public string IntentExtraKey;
        public string IntentExtraMsg;
        public string Uri;

        public string OpenByUi;

        public Vector3 OpenOnPosition;
        public Vector3 OpenOnRotation;

        /// <summary>
        /// Kept out of serialization; it is set at runtime and is lost when the model is serialized
        /// and read back.
        /// </summary>
        [NonSerialized] public Texture PortalTexture;

        // True when the portal leads nowhere: no room, scene, uri nor app to open.
        public bool IsDataEmpty()
        {
            // Password, LanuncherScene, OpenByUi, the intent activity and extras, and the open
            // position are not checked, so a model holding only those still counts as empty.
            return string.IsNullOrEmpty(RoomId) && string.IsNullOrEmpty(RoomToken) && string.IsNullOrEmpty(sceneKey) &&
                string.IsNullOrEmpty(Uri) && string.IsNullOrEmpty(IntentPackage);
        }
    }
}
