/*
 * Drives the avatar confirmation step. On entry, a coroutine makes sure the self avatar exists.
 * Over about five and a half seconds it then adds a mirror, a name card aimed at the mirror
 * camera, and the confirm menu, whose buttons are wired up last. Each button handler first
 * unsubscribes all menu callbacks, then starts a teardown coroutine that stops any unfinished
 * build, destroys the name card, mirror and menu a frame apart, and only then raises the next
 * state change. Confirm also copies the current avatar data into the creator manager and uploads
 * it. In non-VR mode, confirm runs at once.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;

using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.BroadcastingEvents;
using VRMeeting.Events.AppEvents;
using CommonComponent.Multiplayer;
using VRMeeting.Events;
using VRMeeting.Meeting;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingAvatarConfirmState : IState
    {
        private GameObject mirror;
        private AvatarConfirmController avatarConfirmController;
        private NameCardController nameCardController;
        private bool isInConfirmState = false;
        /// <summary>
        /// Holds the running build coroutine so teardown can stop it. It is cleared when the build
        /// finishes, so null means no build is running.
        /// </summary>
        private IEnumerator createAvatarConfirmMenusCoroutine = null;

        public override void EnterState()
        {
            isInConfirmState = true;

            createAvatarConfirmMenusCoroutine = CreateAvatarConfirmMenus();
            StartCoroutine(createAvatarConfirmMenusCoroutine);
            
            if (VRSystem.instance.IsNonVRMode)
            {     
                OnConfirmClicked();
            }
        }

        public override void ExitState()
        {
            // Only clears the flag. For button-driven exits, the menus and mirror are removed by
            // DestroyAvatarConfirmMenus before the state change is raised.
            isInConfirmState = false;
        }

        public override void UpdateState() { }

        /// <summary>
        /// Copies the local user's current avatar data into the creator's current avatar and
        /// uploads it; once the upload succeeds, the avatar is marked activated. Failures go to
        /// Debug.LogError. The move to WaitLoginState is not chained to these callbacks and starts
        /// right away through the teardown coroutine.
        /// </summary>
        public void OnConfirmClicked()
        {
            RemoveAllMenuCallbacks();
            // Without a current creator avatar the data copy is skipped, but the upload is still
            // called.
            if (VRMeetingAvatarCreatorManager.instance.CurrentAvatarData != null)
            {
                VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData;
            }
            VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarData(
                avatarData => VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(() => { }, Debug.LogError), Debug.LogError);
            StartCoroutine(DestroyAvatarConfirmMenus(GotoWaitLoginState));
        }

        public void OnRecalibrationClicked()
        {
            RemoveAllMenuCallbacks();
            StartCoroutine(DestroyAvatarConfirmMenus(GotoRedoCalibrationState));
        }

        /// <summary>
        /// After teardown, users with customized avatar data go back to head selection. Otherwise
        /// the self avatar is destroyed and the app asks for an avatar code. The check runs when
        /// teardown ends, not when the button is pressed.
        /// </summary>
        public void OnPortraitClicked()
        {
            RemoveAllMenuCallbacks();

            System.Action destroyActionGen = () =>
            {
                if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus == UserAvatarInfo.AvatarDataStatus.HasData)
                    GotoAvatarHeadSelectionState();
                else
                {
                    DestroySelfAvatar();
                    GotoEnterAvatarCodeState();
                }
            };

            StartCoroutine(DestroyAvatarConfirmMenus(destroyActionGen));
        }

        public void OnHeightEditClicked()
        {
            RemoveAllMenuCallbacks();
            StartCoroutine(DestroyAvatarConfirmMenus(GotoRedoHeightInformationState));
        }

        public void DestroySelfAvatar()
        {
            VRMeetingAvatarManager.instance.DestroySelfAvatar();
        }

        private void GotoWaitLoginState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.WaitLoginState));
        }

        private void GotoRedoCalibrationState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.CalibrationState));
        }

        private void GotoAvatarHeadSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AvatarHeadSelectionState));
        }

        private void GotoEnterAvatarCodeState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.WaitForEnterAvatarCodeState));
        }

        private void GotoRedoHeightInformationState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.HeightInformationState));
        }

        private Camera OpenMirror()
        {
            GameObject avatarMirrorPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarMirrorPrefab;
            mirror = GameObject.Instantiate(avatarMirrorPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(new Vector3(0f, 180f, 0f)));

            // Returns the mirror's first child camera so the name card can be aimed at it.
            return mirror.GetComponentInChildren<Camera>();
        }

        private void CloseMirror()
        {
            if (mirror != null)
            {
                GameObject.Destroy(mirror);
            }
        }

        private void AddAllMenuCallbacks()
        {
            if (avatarConfirmController != null)
            {
                avatarConfirmController.OnRecalibrateCallback += OnRecalibrationClicked;
                avatarConfirmController.OnContinueCallback += OnConfirmClicked;

                avatarConfirmController.OnPortraitClickedCallback += OnPortraitClicked;

                // Height editing is offered only on Focus headsets. RemoveAllMenuCallbacks checks
                // the same condition so subscriptions stay paired, and SetEditHeightButtonActive
                // hides the button elsewhere.
                if (IsFocus())
                    avatarConfirmController.OnEditHeightInfoClickCallback += OnHeightEditClicked;
            }
        }

        private void RemoveAllMenuCallbacks()
        {
            if (avatarConfirmController != null)
            {
                avatarConfirmController.OnRecalibrateCallback -= OnRecalibrationClicked;
                avatarConfirmController.OnContinueCallback -= OnConfirmClicked;

                avatarConfirmController.OnPortraitClickedCallback -= OnPortraitClicked;

                if (IsFocus())
                    avatarConfirmController.OnEditHeightInfoClickCallback -= OnHeightEditClicked;

            }
        }

        /// <summary>
        /// Build order: the self avatar (created if missing) plus one frame, then the mirror, 2 s,
        /// the name card, 3 s, the menu, 0.5 s, then callbacks. Buttons therefore respond only
        /// after about 5.5 s plus a few frames. If the coroutine is stopped between steps, any
        /// parts already created are left for DestroyAvatarConfirmMenus to remove.
        /// </summary>
        private IEnumerator CreateAvatarConfirmMenus()
        {
            // Wait for self avatar to load in.
            if (VRMeetingAvatarManager.instance.SelfAvatar == null)
                VRMeetingAvatarManager.instance.CreateSelfAvatar(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex, Vector3.zero, Quaternion.identity);
            yield return null;


            // Create avatar mirror.
            Camera mirrorCamera = OpenMirror();
            // Avatara can't be created in one frame
            yield return new WaitForSeconds(2f);

            // Create nameCard
            nameCardController = VRMeetingAvatarManager.instance.AddNameCard(VRMeetingAvatarManager.instance.SelfAvatar);
            if (nameCardController != null)
            {
                nameCardController?.SetFaceTarget(mirrorCamera.transform);
                nameCardController?.Flip();
                LayerUtils.SetLayerRecursively(nameCardController.transform, "Avatar");
            }

            // Wait for mirror image to show
            yield return new WaitForSeconds(3f);

            // Create avatar confirm controller.
            GameObject avatarConfirmMenuPrefab = VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarConfirmMenuPrefab;
            GameObject avatarConfirmMenu = GameObject.Instantiate(avatarConfirmMenuPrefab, new Vector3(0f, 0f, -2.827f), Quaternion.Euler(180f * Vector3.up));
            avatarConfirmController = avatarConfirmMenu.GetComponent<AvatarConfirmController>();
            avatarConfirmController.SetEditHeightButtonActive(IsFocus());
            // Wait for mirror image to show
            yield return new WaitForSeconds(0.5f);
            AddAllMenuCallbacks();

            // The snapshot icon is set only when a snapshot exists, one frame later. Its gender
            // flag comes from the customized avatar data, not the currently used data.
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus == UserAvatarInfo.AvatarDataStatus.HasData)
            {
                yield return null;
                avatarConfirmController.SetAvatarIcon(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot, VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData.gender == 1);
            }
            avatarConfirmController.Open();

            // Cleared before the telemetry event, so a later teardown won't try to stop a finished
            // coroutine.
            createAvatarConfirmMenusCoroutine = null;

            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageInEvent("FTUE_AvatarConfirm"));
        }

        /// <summary>
        /// First stops any unfinished build so it can't create parts after teardown. It then
        /// destroys the name card, mirror and menu with a frame yield after each, and finally
        /// invokes the callback. The page-out telemetry event is sent only if the menu was created,
        /// so an early confirm reports no page-out.
        /// </summary>
        private IEnumerator DestroyAvatarConfirmMenus(System.Action callback)
        {
            if (createAvatarConfirmMenusCoroutine != null)
            {
                StopCoroutine(createAvatarConfirmMenusCoroutine);

                createAvatarConfirmMenusCoroutine = null;

            }

            if (nameCardController != null)
            {
                GameObject.Destroy(nameCardController.gameObject);
                yield return null;
            }

            CloseMirror();
            yield return null;

            if (avatarConfirmController != null)
            {
                avatarConfirmController.Close();
                GameObject.Destroy(avatarConfirmController.gameObject);
                EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.UIPageOutEvent("FTUE_AvatarConfirm", ""));
                yield return null;
            }
            callback?.Invoke();
        }

        bool SafeToRestartVoipMode(bool pauseStatus)
        {
            return isInConfirmState                      // In this state
                    && NativeAudioManager.instance != null  // Underlying audio manager is available
                    && !pauseStatus                         // App is in active state
                    && !NativeAudioManager.instance.IsVoipMode();     // App is not in VOIP mode
        }

        private bool IsFocus()
        {
            if (VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice == VRHeadSetDevice.Focus)
                return true;
            return false;
        }
    }
}
