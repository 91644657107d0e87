/*
 * Builds the floating name tag shown over a user. Callers feed it a user id, state flags, a name,
 * a device type and a head transform. UpdateNameCardState decides visibility and chooses the
 * single state icon to show, in a fixed priority order. SetNameText and UpdateNameCardState
 * measure the rendered name and stretch the left, middle and right background pieces and the
 * collider around it. UpdateViewTransform repositions the tag above the head, turns it relative to
 * the viewer and scales it with distance. Show and hide run as scale coroutines on this transform.
 * The menu-level open and close coroutines set isOpenCloseAnimating, which blocks the per-card
 * ShowNameCard and HideNameCard while they run.
 */
using CommonComponent;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Users;

namespace VRMeeting.Menu
{
    /// <summary>
    ///     短牌的介面.
    /// </summary>
    public class NameCardView : MenuView
    {
        [SerializeField]
        private GameObject showHideRoot;

        [SerializeField]
        private TextMeshPro nameText;

        [Header("Friend Icon")]
        /// <summary>
        ///     friend小圖示物件.
        /// </summary>
        [SerializeField]
        private GameObject defaultFriendIcon;


        [Header("State Icon")]
        //short state
        [SerializeField] GameObject stateIconRoot;
        [SerializeField] GameObject defaultSpeakingIcon;
        [SerializeField] GameObject defaultMuteIcon;
        [SerializeField] GameObject defaultRecordingIcon;

        [SerializeField] GameObject defaultBrbIcon;
        [SerializeField] GameObject default360VideoIcon;
        [SerializeField] GameObject default360ImageIcon;

        [Header("Device Icon")]
        [SerializeField] GameObject deviceIconRoot;
        [SerializeField] GameObject defaultMobileVrIcon;
        [SerializeField] GameObject defaultPcVrIcon;
        [SerializeField] GameObject defaultPcViewerIcon;
        [SerializeField] GameObject defaultMobileViewerIcon;


        [Header("Private talk")]
        //private talk
        [SerializeField] GameObject privateTalkeRoot;


        [Header("Other")]
        [SerializeField]
        private GameObject defaultBgLeft;

        [SerializeField]
        private GameObject defaultBgMiddle;

        [SerializeField]
        private GameObject defaultBgRight;

        [SerializeField]
        private GameObject nameCardColliderObj;

        /// <summary>
        /// When this is set, UpdateViewTransform places the card at this transform's position,
        /// raised by headOffset plus nameCardOffset.
        /// </summary>
        private Transform headTransform;
        [SerializeField]
        private float headOffset;

        private const float nameCardOffset = 0.15f;
        private IEnumerator showCoroutine;
        private IEnumerator hideCoroutine;
        /// <summary>
        /// Set to true for the whole menu open or close coroutine. While it is true, ShowNameCard
        /// and HideNameCard return without doing anything.
        /// </summary>
        private bool isOpenCloseAnimating;
        /// <summary>
        /// When this is null, UpdateViewTransform uses the HMD camera head as the target.
        /// </summary>
        private Transform faceTarget = null;

        private string userId;
        private bool isFriend;

        /// <summary>
        /// These flags are written only through the setters below. They take effect on the next
        /// UpdateNameCardState call.
        /// </summary>
        bool isRecording;
        bool isMute;
        bool isBrb;
        bool isWatching360Video;
        bool isWatching360Image;
        bool isSpeaking;

        /// <summary>
        /// This holds the root's x scale from the prefab. SetNameCardScale multiplies it, so
        /// repeated calls do not compound.
        /// </summary>
        float originalShowHideRootScale = 1.0f;
        Vector3 muteIconOriginalScale = Vector3.one;

        /// <summary>
        /// Half of this value, 0.06, is the leftward shift applied to the text of non-friends and
        /// the extra left extension of the background for friends.
        /// </summary>
        private static readonly float OffSetEachSide = 0.12f;

        #region unity functions
        private void Awake()
        {
            // The prefab scales are cached before any code changes them.
            muteIconOriginalScale = defaultMuteIcon.transform.localScale;

            originalShowHideRootScale = showHideRoot.transform.localScale.x;
        }

        protected override IEnumerator ShowMenuCoroutine(Action openCompleteCallback)
        {
            isOpenCloseAnimating = true;
            // Any running per-card coroutine is stopped, so its scale lerp cannot fight the menu
            // animation on the same transform.
            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
            }

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }

            // 不是always show的狀態時讓名牌隱藏，這樣StateIcon會顯示正常，等大小動畫結束後再依需求顯示
            if (NameCardController.Visibility != NameCardController.VisibilityMode.AlwaysShow)
            {
                // The root is deactivated so only the state icons appear while the card grows.
                // UpdateNameCardState later shows the root again where the visibility mode calls
                // for it.
                showHideRoot.SetActive(false);
            }

            yield return PlayNameCardShowingAnimation();

            openCompleteCallback?.Invoke();
            isOpenCloseAnimating = false;
        }

        protected override IEnumerator HideMenuCoroutine(Action closeCompleteCallback)
        {
            isOpenCloseAnimating = true;

            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
            }

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }

            yield return PlayNameCardHidingAnimation();

            // The whole object is deactivated only after the shrink finishes, and before the
            // callback runs.
            gameObject.SetActive(false);
            closeCompleteCallback?.Invoke();
            isOpenCloseAnimating = false;
        }

        #endregion

        public void SetNameCardScale(float scale)
        {
            // Only x and y are multiplied; z stays at 1. For example, an original scale of 0.5
            // with a scale of 1.5 gives 0.75 on x and y.
            showHideRoot.transform.localScale = new Vector3(originalShowHideRootScale * scale, originalShowHideRootScale * scale, 1.0f);
        }

        public bool IsRecording
        {
            set { isRecording = value; }
        }
        public bool IsMute
        {
            set { isMute = value; }
        }
        public bool IsBrb
        {
            set { isBrb = value; }
        }
        public bool IsWatching360Video
        {
            set { isWatching360Video = value; }
        }
        public bool IsWatching360Image
        {
            set { isWatching360Image = value; }
        }
        public bool IsSpeaking
        {
            set { isSpeaking = value; }
        }

        #region show/hide nameCard

        public void ShowNameCard()
        {
            // This request is dropped, not queued, while a menu open or close is running.
            if (isOpenCloseAnimating)
            {
                return;
            }
            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
            }

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }

            // The coroutine is stored so that a later Show or Hide call can stop it.
            showCoroutine = ShowNameCardCoroutine();
            StartCoroutine(showCoroutine);
        }

        public void HideNameCard()
        {
            if (isOpenCloseAnimating)
            {
                return;
            }
            if (showCoroutine != null)
            {
                StopCoroutine(showCoroutine);
            }

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }

            hideCoroutine = HideNameCardCoroutine();
            StartCoroutine(hideCoroutine);
        }
        #endregion


        #region coroutine

        protected IEnumerator ShowNameCardCoroutine()
        {
            // The root is activated before the growth starts so the growth is visible. The hide
            // coroutine does the reverse: it shrinks first and deactivates at the end.
            showHideRoot.SetActive(true);
            yield return PlayNameCardShowingAnimation();
        }

        protected IEnumerator HideNameCardCoroutine()
        {
            yield return PlayNameCardHidingAnimation();
            showHideRoot.SetActive(false);
        }

        protected IEnumerator PlayNameCardShowingAnimation()
        {
            // The scale starts from zero every time, even if the card was partly grown. Each frame
            // it then moves 10% of the remaining distance toward one. After n frames the scale is
            // 1 − 0.9^n, which passes 0.99 at frame 44, where the snap to exactly one ends the
            // loop.
            this.transform.localScale = Vector3.zero;
            while (transform.localScale.x < 1f)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, 0.1f);
                if (transform.localScale.x > 0.99f)
                {
                    transform.localScale = Vector3.one;
                }
                yield return null;
            }
        }

        protected IEnumerator PlayNameCardHidingAnimation()
        {
            // This mirrors the showing animation: it starts from one, and after about 44 frames
            // falls below 0.01, where it snaps to zero.
            this.transform.localScale = Vector3.one;
            while (transform.localScale.x > 0f)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 0.1f);
                if (transform.localScale.x < 0.01f)
                {
                    transform.localScale = Vector3.zero;
                }
                yield return null;
            }
        }

        #endregion

        public void ChangeLanguage()
        {
        }

        public void SetUserId(string userId)
        {
            this.userId = userId;
        }

        /// <summary>
        /// The friend flag also decides the text offset and the extra left background room in
        /// ScaleNameCard.
        /// </summary>
        private void SetAsFriend()
        {
            if (!defaultFriendIcon.activeSelf) { defaultFriendIcon.SetActive(true); }
            isFriend = true;
        }

        private void SetAsNotFriend()
        {
            if (defaultFriendIcon.activeSelf) { defaultFriendIcon.SetActive(false); }
            isFriend = false;
        }

        private void UpdateStateIcon()
        {
            // The relationship is checked only when the user is found online, and only Friend or
            // None change the friend flag. In any other case the previous flag is kept.
            var _onlineUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (_onlineUser != null)
            {
                if (_onlineUser.Relationship == VRMeeting.Users.UserRelationship.Friend) { SetAsFriend(); }
                if (_onlineUser.Relationship == VRMeeting.Users.UserRelationship.None) { SetAsNotFriend(); }
            }


            // The first true flag wins, in this order: brb, 360 video, 360 image, recording, mute,
            // speaking. That branch activates its own icon and deactivates the other five, so at
            // most one state icon is ever visible. When no flag is set, all six are hidden. Each
            // SetActive call is guarded by activeSelf to avoid redundant calls.
            if (isBrb)
            {
                if (defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(false); }
                if (defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(false); }
                if (defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(false); }

                if (!defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(true); }
                if (default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(false); }
                if (default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(false); }
            }
            else if (isWatching360Video)
            {
                if (defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(false); }
                if (defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(false); }
                if (defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(false); }

                if (defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(false); }
                if (!default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(true); }
                if (default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(false); }
            }
            else if (isWatching360Image)
            {
                if (defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(false); }
                if (defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(false); }
                if (defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(false); }

                if (defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(false); }
                if (default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(false); }
                if (!default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(true); }
            }
            else if (isRecording)
            {
                if (defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(false); }
                if (defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(false); }
                if (!defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(true); }

                if (defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(false); }
                if (default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(false); }
                if (default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(false); }
            }
            else if (isMute)
            {
                if (defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(false); }
                if (!defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(true); }
                if (defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(false); }

                if (defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(false); }
                if (default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(false); }
                if (default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(false); }
            }
            else if (isSpeaking)
            {
                if (!defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(true); }
                if (defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(false); }
                if (defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(false); }

                if (defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(false); }
                if (default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(false); }
                if (default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(false); }
            }
            else
            {
                if (defaultSpeakingIcon.activeSelf) { defaultSpeakingIcon.SetActive(false); }
                if (defaultMuteIcon.activeSelf) { defaultMuteIcon.SetActive(false); }
                if (defaultRecordingIcon.activeSelf) { defaultRecordingIcon.SetActive(false); }

                if (defaultBrbIcon.activeSelf) { defaultBrbIcon.SetActive(false); }
                if (default360VideoIcon.activeSelf) { default360VideoIcon.SetActive(false); }
                if (default360ImageIcon.activeSelf) { default360ImageIcon.SetActive(false); }
            }
        }

        public bool UpdateNameCardState(NameCardController.VisibilityMode visibilityMode, bool isForcedToShow)
        {
            // In Automatic mode, a speaking user is promoted to AlwaysShow. Brb and the two 360
            // states force AlwaysShow in any mode. For example, with AlwaysHide and isBrb set, the
            // card is still shown.
            if (visibilityMode == NameCardController.VisibilityMode.Automatic && isSpeaking)
            {
                visibilityMode = NameCardController.VisibilityMode.AlwaysShow;
            }

            if (isBrb || isWatching360Video || isWatching360Image)
            {
                visibilityMode = NameCardController.VisibilityMode.AlwaysShow;
            }

            switch (visibilityMode)
            {
                case NameCardController.VisibilityMode.AlwaysShow:
                    if (!showHideRoot.activeSelf)
                    {
                        showHideRoot.SetActive(true);
                    }
                    break;
                case NameCardController.VisibilityMode.Automatic:
                case NameCardController.VisibilityMode.AlwaysHide:
                    // isForcedToShow matters only in Automatic and AlwaysHide. Automatic, not
                    // speaking and not forced gives a hidden root.
                    if (isForcedToShow)
                    {
                        if (!showHideRoot.activeSelf)
                        {
                            showHideRoot.SetActive(true);
                        }
                    }
                    else
                    {
                        if (showHideRoot.activeSelf)
                        {
                            showHideRoot.SetActive(false);
                        }
                    }
                    break;
            }

            UpdateStateIcon();

            if (isBrb || isWatching360Video || isWatching360Image)
            {
                // The away and 360 states draw the name in a non-white tint. Every other state
                // uses white.
                nameText.color = new Color(1, 0.6039216f, 0.0f);
            }
            else
            {
                nameText.color = Color.white;
            }

            UpdateTextPosition();

            // Empty or whitespace names use a 0.01 width, so the background shrinks to a small
            // fixed size instead of measuring empty text.
            bool textIsEmptyOrNull = string.IsNullOrWhiteSpace(nameText.text) || string.IsNullOrEmpty(nameText.text);
            // The width is measured with the card's current world scale in place. SetNameText, by
            // contrast, measures at a local scale of one.
            float renderedWidth = textIsEmptyOrNull ? 0.01f : nameText.GetRenderedValues().x * nameText.transform.lossyScale.x;
            ScaleNameCard(renderedWidth);

            // The result reports whether the root ended up active after the mode rules were
            // applied.
            return showHideRoot.activeSelf;
        }

        public void InitializeIcons()
        {
            // These are fixed local x offsets for the device icon group and the state icon group.
            Vector3 deviceIconRootOffset = new(0.26f,0,0);
            Vector3 stateIconRootOffset = new(0.4f, 0, 0);
            deviceIconRoot.transform.localPosition = deviceIconRootOffset;
            stateIconRoot.transform.localPosition = stateIconRootOffset;
        }

        public void SetDevice(CommonComponent.VRHeadSetDevice headSetDevice)
        {
            // Every device icon is hidden first, so exactly one ends up active. Headsets not
            // listed below get the mobile VR icon.
            HideAllHeadsetIcons();

            switch (headSetDevice)
            {
                case VRHeadSetDevice.Vive:
                case VRHeadSetDevice.VivePro:
                case VRHeadSetDevice.Horus:
                case VRHeadSetDevice.Oculus:
                case VRHeadSetDevice.Index:
                case VRHeadSetDevice.VivePro2:
                    defaultPcVrIcon.SetActive(true);
                    break;
                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.OculusQuest:
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Hubble:
                case VRHeadSetDevice.Eyra:
                case VRHeadSetDevice.Sunrise15:
                    defaultMobileVrIcon.SetActive(true);
                    break;
                case VRHeadSetDevice.PurePc:
                case VRHeadSetDevice.PureMacOS:
                    defaultPcViewerIcon.SetActive(true);
                    break;
                case VRHeadSetDevice.PureAndroid:
                case VRHeadSetDevice.PureIos:
                    defaultMobileViewerIcon.SetActive(true);
                    break;
                default:
                    defaultMobileVrIcon.SetActive(true);
                    break;
            }
        }

        private void HideAllHeadsetIcons()
        {
            defaultMobileVrIcon.SetActive(false);
            defaultPcVrIcon.SetActive(false);
            defaultMobileViewerIcon.SetActive(false);
            defaultPcViewerIcon.SetActive(false);
        }

        public void SetNameText(string text)
        {
            // Names longer than 15 characters are split after the 15th character. For example, a
            // 20-character name becomes 15 characters, a line break, then the last 5. Null passes
            // through unchanged.
            if (text != null && text.Length > 15) {
                text = text.Substring(0, 15) + "\n" + text.Substring(15);
            }
            
            nameText.text = text;
            // Calculate the width of text with a clean scale.
            nameText.ForceMeshUpdate();
            var scale = transform.localScale;
            // The scale is reset to one while measuring, so a card caught mid-animation, for
            // example at 0.3, does not report a shrunken width. The original scale is restored
            // right after.
            transform.localScale = Vector3.one;
            bool textIsEmptyOrNull = string.IsNullOrWhiteSpace(text) || string.IsNullOrEmpty(text);
            float renderedWidth = textIsEmptyOrNull ? 0.01f : nameText.GetRenderedValues().x * nameText.transform.lossyScale.x;
            transform.localScale = scale;
            UpdateTextPosition();
            ScaleNameCard(renderedWidth);
        }

        //假设牌子左右边缘只有一半，所以宽度要翻倍，那么左右边缘要移动多少
        private void ScaleNameCard(float textWidth)
        {
            ScaleNameCard(defaultBgLeft.transform, defaultBgMiddle.transform, defaultBgRight.transform, textWidth, isFriend);
            // The collider is resized after the background so it copies the middle piece's new
            // width.
            ScaleNameCardCollider();
        }

        private void ScaleNameCard(Transform cardLeft, Transform cardMiddle, Transform cardRight, float textWidth, bool reserveLeftOffset)
        {
            // The width is divided by the root's x scale to convert it into the root's local
            // units. Friends get an extra 0.06 to the left. For example, a width of 0.6 at root
            // scale 1 gives left −0.3, right 0.3 and middle x 0.6. As a friend, that becomes
            // −0.36, 0.36 and 0.72.
            float newLeftXPos = ((-textWidth) * 0.5f / showHideRoot.transform.localScale.x) + (reserveLeftOffset ? -OffSetEachSide * 0.5f : 0.0f);
            cardLeft.localPosition = new Vector3(newLeftXPos, 0, 0);

            float newRightXPos = -newLeftXPos;
            cardRight.localPosition = new Vector3(newRightXPos, 0, 0);

            cardMiddle.localScale = new Vector3(newRightXPos - newLeftXPos, cardMiddle.localScale.y, cardMiddle.localScale.z);
        }

        private void UpdateTextPosition()
        {
            if (isFriend)
            {
                nameText.transform.localPosition = new Vector3(0.0f, 0, 0);
            }
            else
            {
                // Non-friend text is moved 0.06 left, and friend text is centred.
                nameText.transform.localPosition = new Vector3(-OffSetEachSide * 0.5f, 0, 0);
            }
        }

        public void SetHeadTransform(Transform headTransform, float headOffset)
        {
            this.headTransform = headTransform;
            // This overwrites the serialized headOffset with the caller's value.
            this.headOffset = headOffset;
        }

        public void SetFaceTarget(Transform faceTarget)
        {
            this.faceTarget = faceTarget;
        }

        public void Flip()
        {
            // The rotation is about world Y, so two calls return the root to its first facing.
            showHideRoot.transform.Rotate(0, 180f, 0, Space.World);
        }

        public void UpdateViewTransform()
        {
            // The card's forward vector is pointed along the line from the target to the card,
            // away from the target.
            var _faceTarget = faceTarget == null ?
                VRSystem.instance.HmdManager.CameraHeadObj.transform :
                faceTarget;

            // Calculate plane's normal vector.
            Vector3 forward = transform.position - _faceTarget.position;
            transform.forward = forward;

            if (headTransform != null)
            {
                var newPos = headTransform.position + new Vector3(0, headOffset + nameCardOffset, 0);
                transform.position = newPos;
            }

            // The distance comes from the position before the move above. It maps to the card
            // scale as follows: 1 m or less gives 1, 3 m or more gives 2, and distances in between
            // are linear. For example, 2 m gives 1 + 1 × 0.5 = 1.5.
            float distance = Vector3.Magnitude(forward);
            if (distance <= 1.0f)
            {
                SetNameCardScale(1.0f);
            }
            else if (distance >= 3.0f)
            {
                SetNameCardScale(2.0f);
            }
            else
            {
                float nameCardScale = 1.0f + (distance - 1.0f) * 1.0f / 2.0f;
                SetNameCardScale(nameCardScale);
            }
        }

        private void ScaleNameCardCollider()
        {
            Vector3 scale = defaultBgMiddle.transform.localScale;
            // The collider takes only the middle piece's x scale; y and z are fixed at 1.
            nameCardColliderObj.transform.localScale = new Vector3(scale.x, 1, 1);
        }
    }
}
