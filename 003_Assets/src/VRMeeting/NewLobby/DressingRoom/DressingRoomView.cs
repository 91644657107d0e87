/*
 * Drives the dressing room's scene objects from outside callers: the mirror and its light and
 * blur, a blocker with a loading indicator, the avatar and setting UI roots, the door and
 * calibration buttons, and the exit door highlight. Most setters compare activeSelf with the
 * wanted state before calling SetActive, so repeated calls with the same value change nothing. The
 * mirror light's Animation is cached in Start, so SetMirrorAnimation does nothing if it is called
 * before Start or when no light object is assigned. The light, blur, create button and highlight
 * may be left unassigned; the other references are used without null checks and must be set in the
 * Inspector.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby.DressingRoom
{
    public class DressingRoomView : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Clip names played on the mirror light's Animation component; they must name clips that
        /// exist on that component.
        /// </summary>
        private const string NormalAnim = "Mirror_Normal";
        private const string LoadingAnim = "Mirror_Loading";

        #endregion

        #region Inspector parameters

        [SerializeField] private GameObject mirrorRootObj;
        [SerializeField] private GameObject blockerObj;
        [SerializeField] private GameObject loadingObj;
        [SerializeField] private InteractButton entranceBtn;
        [SerializeField] private InteractButton exitBtn;

        [SerializeField] private GameObject avatarUIRootObj;
        [SerializeField] private GameObject settingUIRootObj;

        [SerializeField] private GameObject previewAvatarBlockerObj;

        [SerializeField] private GameObject mirrorLightObj;

        [SerializeField] private InteractButton createAvatarBtn;

        [SerializeField] private InteractButton calibrationBtn;
        [SerializeField] private InteractButton errorCalibrationBtn;

        [SerializeField] private InteractButton signOutBtn;

        [SerializeField] private GameObject exitDoorHighLightObj;

        /// <summary>
        /// Blur overlay that is shown while the mirror is off and hidden while it is on; it may be
        /// left unassigned.
        /// </summary>
        [SerializeField] private GameObject mirrorBlurObj;

        #endregion

        #region private paramters

        /// <summary>
        /// Cached in Start from mirrorLightObj; it stays null when that object is unassigned, and
        /// SetMirrorAnimation then returns at once.
        /// </summary>
        private Animation mirrorLightAnim;

        #endregion

        #region Unity Life-cycles

        private void Start()
        {
            if(mirrorLightObj != null)
            {
                mirrorLightAnim = mirrorLightObj.GetComponent<Animation>();
            }
        }

        #endregion

        #region Public API

        public void SetMirrorEnable(bool isEnable)
        {
            if(mirrorRootObj.activeSelf != isEnable)
            {
                mirrorRootObj.SetActive(isEnable);
            }

            // light
            if(mirrorLightObj != null && mirrorLightObj.activeSelf != isEnable)
            {
                mirrorLightObj.SetActive(isEnable);
            }

            // Inverted toggle: SetMirrorEnable(true) hides the blur and SetMirrorEnable(false)
            // shows it, so the blur takes the mirror's place.
            if(mirrorBlurObj != null && mirrorBlurObj.activeSelf == isEnable)
            {
                mirrorBlurObj.SetActive(!isEnable);
            }
        }

        /// <summary>
        /// The loading indicator can only be on while the blocker is on. Enabling sets the
        /// indicator to isLoading, so SetBlockerEnable(true) hides an indicator left on by an
        /// earlier call. Disabling turns both off.
        /// </summary>
        public void SetBlockerEnable(bool isEnable, bool isLoading = false)
        {
            Debug.Log($"SetBlockerEnable isEnable: {isEnable} isLoading: {isLoading}");
            
            if(isEnable)
            {
                if(blockerObj.activeSelf == false)
                {
                    blockerObj.SetActive(true);
                }

                if(loadingObj.activeSelf != isLoading)
                {
                    loadingObj.SetActive(isLoading);
                }
            }
            else
            {
                if(blockerObj.activeSelf == true)
                {
                    blockerObj.SetActive(false);
                }

                if(loadingObj.activeSelf == true)
                {
                    loadingObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Forces the light object active even after SetMirrorEnable(false) has hidden it, then
        /// switches clips. The IsPlaying checks mean that a repeated call with the same flag
        /// neither plays nor logs again.
        /// </summary>
        public void SetMirrorAnimation(bool isLoading)
        {
            if(mirrorLightAnim == null) return;

            if(!mirrorLightAnim.gameObject.activeSelf)
            {
                mirrorLightAnim.gameObject.SetActive(true);
            }

            if(isLoading && !mirrorLightAnim.IsPlaying(LoadingAnim))
            {
                Debug.Log("SetMirrorAnimation animation: Mirror_Loading");
                mirrorLightAnim.Play(LoadingAnim);
            }
            else if(!isLoading && !mirrorLightAnim.IsPlaying(NormalAnim))
            {
                Debug.Log("SetMirrorAnimation animation: Mirror_Normal");
                mirrorLightAnim.Play(NormalAnim);
            }
        }

        public void SetAvatarBlockerEnable(bool isEnable)
        {
            if(previewAvatarBlockerObj.activeSelf != isEnable)
            {
                previewAvatarBlockerObj.SetActive(isEnable);
            }
        }

        /// <summary>
        /// Calls only SetColliderEnable, unlike SetCreateAvatarBtnEnable, which also calls
        /// SetBtnEnable.
        /// </summary>
        public void SetEntranceDoorEnable(bool isEnable)
        {
            entranceBtn.SetColliderEnable(isEnable);
        }

        public void SetExitDoorEnable(bool isEnable)
        {
            exitBtn.SetColliderEnable(isEnable);
        }

        public void SetAvatarUIRootEnable(bool isEnable)
        {
            if(avatarUIRootObj.activeSelf != isEnable)
            {
                avatarUIRootObj.SetActive(isEnable);
            }
        }

        public void SetSettingUIRootEnable(bool isEnable)
        {
            if(settingUIRootObj.activeSelf != isEnable)
            {
                settingUIRootObj.SetActive(isEnable);
            }
        }

        public void SetCreateAvatarBtnEnable(bool isEnable)
        {
            if(createAvatarBtn != null)
            {
                createAvatarBtn.SetBtnEnable(isEnable);
                createAvatarBtn.SetColliderEnable(isEnable);
            }
        }

        /// <summary>
        /// Keeps the two calibration buttons exclusive: isError true shows only the error variant,
        /// and false shows only the normal one.
        /// </summary>
        public void SetCalibrationBtnErrorState(bool isError)
        {
            if(calibrationBtn.gameObject.activeSelf == isError)
            {
                calibrationBtn.gameObject.SetActive(!isError);
            }
            
            if(errorCalibrationBtn.gameObject.activeSelf != isError)
            {
                errorCalibrationBtn.gameObject.SetActive(isError);
            }
        }

        /// <summary>
        /// The highlight is optional, and calls are ignored when it is unassigned.
        /// </summary>
        public void SetExitDoorHighLightObjEnable(bool isEnable)
        {
            if(exitDoorHighLightObj != null && exitDoorHighLightObj.activeSelf != isEnable)
            {
                exitDoorHighLightObj.SetActive(isEnable);
            }
        }

        #endregion

    }
}
