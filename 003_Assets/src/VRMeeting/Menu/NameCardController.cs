using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The name card above an avatar: who it is, the device, the state icons, and whether it shows (by the nameplate setting).
    /// </summary>
    public class NameCardController : MenuController
    {
        /// <summary>
        /// In the view, Automatic shows the card while the user speaks or when it is forced, and
        /// AlwaysHide shows it only when forced. isBrb and the 360 flags show it in every mode.
        /// </summary>
        public enum VisibilityMode
        {
            AlwaysShow = 0,
            Automatic = 1,
            AlwaysHide = 2,
        }

        // The nameplate setting of the room, shared by all name cards.
        public static VisibilityMode Visibility = VisibilityMode.Automatic;

        /// <summary>
        /// The view adds its own 0.15 on top, so by default the card sits 0.35 above the given
        /// transform.
        /// </summary>
        private const float DefaultHeadOffset = 0.2f;

        private NameCardView nameCardView;
        private string userId = string.Empty;
        private string userName = string.Empty;
        private bool isForcedToShow = false;

        public string UserId
        {
            get { return userId; }
        }

        public string UserName
        {
            get { return userName; }
        }

        protected override void SetMenuView(MenuView view)
        {
            nameCardView = view as NameCardView;
        }

        public void SetName(string name)
        {
            // null becomes empty here, while SetId below keeps null as given.
            userName = name ?? string.Empty;
            if (null != nameCardView)
            {
                nameCardView.SetNameText(userName);
            }
        }

        public void SetId(string id)
        {
            userId = id;
            if (null != nameCardView)
            {
                nameCardView.SetUserId(id);
            }
        }

        public void SetDevice(VRHeadSetDevice device)
        {
            if (null != nameCardView)
            {
                nameCardView.SetDevice(device);
            }
        }

        // Puts the card above the given head (or avatar root) at the given height.
        public void SetAvatarTransform(GameObject avatarObj)
        {
            // A null avatar is ignored. The avatar root stands in for the head.
            if (null != avatarObj)
            {
                SetAvatarTransform(avatarObj.transform, DefaultHeadOffset);
            }
        }

        public void SetAvatarTransform(Transform headTransform, float headOffset = DefaultHeadOffset)
        {
            if (null != nameCardView)
            {
                nameCardView.SetHeadTransform(headTransform, headOffset);
            }
        }

        public void SetFaceTarget(Transform faceTarget)
        {
            if (null != nameCardView)
            {
                nameCardView.SetFaceTarget(faceTarget);
            }
        }

        public void Flip()
        {
            if (null != nameCardView)
            {
                nameCardView.Flip();
            }
        }

        /// <summary>
        /// Resets the icon positions and the mute, speaking and recording flags. isBrb and the 360
        /// flags keep their values.
        /// </summary>
        public void InitializeMuteStatue()
        {
            if (null == nameCardView)
            {
                return;
            }
            nameCardView.InitializeIcons();
            nameCardView.IsMute = false;
            nameCardView.IsSpeaking = false;
            nameCardView.IsRecording = false;
        }

        public void SetIsMute(bool isMute)
        {
            if (null != nameCardView)
            {
                nameCardView.IsMute = isMute;
            }
        }

        public void SetIsSpeaking(bool isSpeaking)
        {
            if (null != nameCardView)
            {
                nameCardView.IsSpeaking = isSpeaking;
            }
        }

        public void SetIsRecording(bool isRecording)
        {
            if (null != nameCardView)
            {
                nameCardView.IsRecording = isRecording;
            }
        }

        public void SetIsBRBMode(bool isBrb)
        {
            if (null != nameCardView)
            {
                nameCardView.IsBrb = isBrb;
            }
        }

        public void SetIsPlaying360Video(bool isPlaying)
        {
            if (null != nameCardView)
            {
                nameCardView.IsWatching360Video = isPlaying;
            }
        }

        public void SetIsPlaying360Image(bool isPlaying)
        {
            if (null != nameCardView)
            {
                nameCardView.IsWatching360Image = isPlaying;
            }
        }

        // Shows the card even when the nameplate setting hides it (e.g. while the user points at the avatar).
        public void SetForcedToShow(bool forced)
        {
            // Matters only in Automatic and AlwaysHide, since AlwaysShow shows the card anyway.
            isForcedToShow = forced;
        }

        /// <summary>
        /// LateUpdate runs after every Update, so the card follows head positions set this frame.
        /// Visibility is read each frame, so a change reaches all cards on the next frame.
        /// </summary>
        private void LateUpdate()
        {
            if (null == nameCardView || !nameCardView.gameObject.activeInHierarchy)
            {
                return;
            }
            nameCardView.UpdateViewTransform();
            nameCardView.UpdateNameCardState(Visibility, isForcedToShow);
        }
    }
}
