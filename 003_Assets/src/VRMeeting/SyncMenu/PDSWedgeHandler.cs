/*
 * Runs the two expandable wedges of the sync menu. It tracks whether each side is open and which
 * hand opened it, plays the open and close animations through the animation handler, switches the
 * hit targets and icon roots, and raises wedge events on the EventBus. The open methods leave only
 * one wedge flagged open: opening one side raises the close event for the other side and clears
 * its flag. Closing a side hides its icons through a one-second coroutine, and reopening that side
 * stops the coroutine. Web-request error and success events disable or re-enable the wedge buttons
 * and colliders, but only while the user is in their own personal office.
 */
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;
using CommonComponent;
using VRMeeting.Events.SyncMenu;
using VRMeeting.ToolMode;
using VRMeeting.UI;
using VRMeeting.CustomizedItem;
using VRMeeting.Events.WebRequest;
using VRMeeting.Altatro.Tutorial;

namespace VRMeeting.SyncMenu
{
    public class PDSWedgeHandler : MonoBehaviour
    {
        /// <summary>
        /// Plays every open, close and hover animation. It must be assigned, because the open,
        /// close and hover methods call it without a null check.
        /// </summary>
        [SerializeField]
        private PDSSyncMenuAnimationHandler animationHandler;

        [SerializeField]
        private GameObject leftWedge;

        [SerializeField]
        private GameObject rightWedge;

        [SerializeField]
        private GameObject leftIconsRoot;

        [SerializeField]
        private GameObject rightIconsRoot;

        [SerializeField]
        private GameObject leftExpansionHitTarget;

        [SerializeField]
        private GameObject rightExpansionHitTarget;

        [SerializeField]
        private InteractButton leftWedgeButton;

        [SerializeField]
        private InteractButton rightWedgeButton;

        [SerializeField]
        private GameObject leftWedgeCollider;

        [SerializeField]
        private GameObject rightWedgeCollider;

        /// <summary>
        /// When false, no wedge sound plays. The main audio type is used for opening and closing a
        /// side. The sub audio type is used when hovering every button except L1.
        /// </summary>
        [SerializeField]
        private bool useAudio = false;

        [SerializeField]
        private AudioUiController.ButtonAudioType wedgeMainAudioType;

        [SerializeField]
        private AudioUiController.ButtonAudioType wedgeSubAudioType;

        /// <summary>
        /// This button and the next one are never shown together: Awake shows one or the other
        /// based on IsSupportFriendGraph.
        /// </summary>
        [SerializeField]
        private GameObject bRBWedgeButton;

        [SerializeField]
        private GameObject userStatusWedgeButton;

        /// <summary>
        /// Each wedge's open flag. OpenLeftExpansionArea and OpenRightExpansionArea set one flag
        /// true and the other false.
        /// </summary>
        private bool isLeftWedgeOpened = false;
        private bool isRightWedgeOpened = false;

        /// <summary>
        /// The hand that opened each wedge. The close methods ignore a call that comes from a
        /// different hand.
        /// </summary>
        private Hand leftWedgeOpenHand;
        private Hand rightWedgeOpenHand;

        /// <summary>
        /// Pending delayed-hide enumerators, kept so that a later open or close can stop the same
        /// instance with StopCoroutine.
        /// </summary>
        private System.Collections.IEnumerator hideLeftIconsRootCoroutine;
        private System.Collections.IEnumerator hideRightIconsRootCoroutine;

        private void Awake()
        {
            // These three subscriptions are made in Awake and removed in OnDestroy, so they keep
            // working while the component is disabled. The sync-menu-closed subscription is tied
            // to OnEnable and OnDisable instead.
            EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StartListeningEvent<PDSStatusMenuOpenedEvent>(OnStatusMenuOpenedEvent);
            // With both buttons assigned, exactly one of them ends up active. The choice is made
            // once, at Awake.
            if(bRBWedgeButton != null)
            {
                bRBWedgeButton.SetActive(!AddressBookUtils.IsSupportFriendGraph);
            }
            if(userStatusWedgeButton != null)
            {
                userStatusWedgeButton.SetActive(AddressBookUtils.IsSupportFriendGraph);
            }
        }

        private void OnEnable()
        {
            // Icon roots start hidden on every enable. Only the open methods show them again.
            leftIconsRoot.SetActive(false);
            rightIconsRoot.SetActive(false);

            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosed);

            // In the RTM personal office state the wedge buttons are made non-interactable on
            // enable. Only EnableWedges turns them back on, for example after a successful web
            // request in the user's own office.
            if (VRMeetingStateManager.instance.GetCurStateId() == (int)VRMeetingStateEnum.RTMPersonalOfficeState)
            {
                DisableWedges();
            }

        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnSyncMenuIsClosed);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
            EventBus.StopListeningEvent<PDSStatusMenuOpenedEvent>(OnStatusMenuOpenedEvent);
        }

        /// <summary>
        /// Passes the stored opening hand so that the hand check in the close methods succeeds. A
        /// default InputInfo is enough because the close methods never read it.
        /// </summary>
        private void OnSyncMenuIsClosed(PDSSyncMenuIsClosedEvent theEvent)
        {
            if (this.isLeftWedgeOpened)
            {
                CloseLeftExpansionArea(this.leftWedgeOpenHand, default(InputInfo));
            }
            if (this.isRightWedgeOpened)
            {
                CloseRightExpansionArea(this.rightWedgeOpenHand, default(InputInfo));
            }
        }

        /// <summary>
        /// Returns without any change during the survival guide tutorial, while offline, or when
        /// the left wedge is already open. A repeated call therefore does not replay the animation
        /// or the audio.
        /// </summary>
        public void OpenLeftExpansionArea(Hand hand, InputInfo inputInfo)
        {
            if(TutorialFundation.IsSurvivalGuideStart)
                return;

            if (PDSSyncMenuController.IsOffline)
            {
                return;
            }

            if (this.isLeftWedgeOpened)
            {
                return;
            }

            Debug.Log("[WedgeExpansion::OpenLeftExpansionArea]");
            // The hand is stored here so that CloseLeftExpansionArea accepts a close only from
            // this same hand.
            this.leftWedgeOpenHand = hand;
            // Only the close event is raised for the right side here. This method plays no right
            // close animation and starts no right icon-hide coroutine; it clears the right flag
            // and, below, the right hit target.
            if (this.isRightWedgeOpened)
            {
                EventBus.TriggerEvent(new PDSCloseRightWedgeEvent());
            }
            this.isLeftWedgeOpened = true;
            this.isRightWedgeOpened = false;
            this.animationHandler.PlayLeftOpenAnimation();

            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeMainAudioType, AudioUiController.PointerType.Enter);
            }
            // Only the expansion hit target of the opened side stays active.
            this.rightExpansionHitTarget.SetActive(false);
            this.leftExpansionHitTarget.SetActive(true);
            this.leftIconsRoot.SetActive(true);
            // Cancels a hide queued by an earlier close. For example, close at t=0 and reopen at
            // t=0.5: without this stop, the icons just shown would vanish at t=1.
            if (this.hideLeftIconsRootCoroutine != null)
            {
                StopCoroutine(this.hideLeftIconsRootCoroutine);
            }
            EventBus.TriggerEvent(new PDSOpenLeftWedgeEvent());
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryClickSyncMenuButtonEvent("Left extend tool menu"));

        }

        /// <summary>
        /// Mirrors OpenLeftExpansionArea for the right side, with the same three guards.
        /// </summary>
        public void OpenRightExpansionArea(Hand hand, InputInfo inputInfo)
        {
            if(TutorialFundation.IsSurvivalGuideStart)
                return;

            if (PDSSyncMenuController.IsOffline)
            {
                return;
            }

            if (this.isRightWedgeOpened)
            {
                return;
            }
            Debug.Log("[WedgeExpansion::OpenRightExpansionArea]");
            this.rightWedgeOpenHand = hand;
            // Raises only the left close event and clears the left flag; the left close animation
            // is not played here.
            if (this.isLeftWedgeOpened)
            {
                EventBus.TriggerEvent(new PDSCloseLeftWedgeEvent());
            }
            this.isLeftWedgeOpened = false;
            this.isRightWedgeOpened = true;
            this.animationHandler.PlayRightOpenAnimation();

            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeMainAudioType, AudioUiController.PointerType.Enter);
            }
            // Only the right expansion hit target remains active after this.
            this.rightExpansionHitTarget.SetActive(true);
            this.leftExpansionHitTarget.SetActive(false);
            this.rightIconsRoot.SetActive(true);
            // Stops a pending right hide so the icons shown above stay visible.
            if (this.hideRightIconsRootCoroutine != null)
            {
                StopCoroutine(this.hideRightIconsRootCoroutine);
            }
            EventBus.TriggerEvent(new PDSOpenRightWedgeEvent());
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryClickSyncMenuButtonEvent("Right extend panel menu"));
        }

        /// <summary>
        /// Does nothing unless the left wedge is open and the hand differs in no way from the
        /// stored opening hand. A close request from the other hand is ignored.
        /// </summary>
        public void CloseLeftExpansionArea(Hand hand, InputInfo inputInfo)
        {
            if (this.leftWedgeOpenHand != hand || !this.isLeftWedgeOpened)
            {
                return;
            }

            Debug.Log("[WedgeExpansion::CloseLeftExpansionArea]");
            this.animationHandler.PlayLeftCloseAnimation();
            this.isLeftWedgeOpened = false;
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeMainAudioType, AudioUiController.PointerType.Exit);
            }
            this.leftExpansionHitTarget.SetActive(false);
            // The stop comes before the start so that at most one left hide is pending at a time.
            if (this.hideLeftIconsRootCoroutine != null)
            {
                StopCoroutine(this.hideLeftIconsRootCoroutine);
            }
            // The enumerator is kept in the field so that a reopen can stop this exact coroutine.
            this.hideLeftIconsRootCoroutine = DelayHideLeftIconsRoot();
            StartCoroutine(this.hideLeftIconsRootCoroutine);

            EventBus.TriggerEvent(new PDSCloseLeftWedgeEvent());
            // The static flags on PDSSyncMenuPocDevice ask for the whole sync menu to close once a
            // wedge closes. Both flags are cleared before the event is raised, so the menu close
            // fires only once, whichever wedge closes first.
            if (PDSSyncMenuPocDevice.WaitLeftWedgeToHideSyncMenu)
            {
                PDSSyncMenuPocDevice.WaitLeftWedgeToHideSyncMenu = false;
                PDSSyncMenuPocDevice.WaitRightWedgeToHideSyncMenu = false;
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
            }

        }

        /// <summary>
        /// Mirrors CloseLeftExpansionArea: same hand and open-state check, close animation, hit
        /// target off, delayed icon hide and a possible sync menu close.
        /// </summary>
        public void CloseRightExpansionArea(Hand hand, InputInfo inputInfo)
        {
            if (this.rightWedgeOpenHand != hand || !this.isRightWedgeOpened)
            {
                return;
            }
            Debug.Log("[WedgeExpansion::CloseRightExpansionArea]");
            this.animationHandler.PlayRightCloseAnimation();
            this.isRightWedgeOpened = false;
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeMainAudioType, AudioUiController.PointerType.Exit);
            }
            this.rightExpansionHitTarget.SetActive(false);
            if (this.hideRightIconsRootCoroutine != null)
            {
                StopCoroutine(this.hideRightIconsRootCoroutine);
            }
            this.hideRightIconsRootCoroutine = DelayHideRightIconsRoot();
            StartCoroutine(this.hideRightIconsRootCoroutine);

            EventBus.TriggerEvent(new PDSCloseRightWedgeEvent());
            // Clears both wait flags first, so the sync menu close is requested only once.
            if (PDSSyncMenuPocDevice.WaitRightWedgeToHideSyncMenu)
            {
                PDSSyncMenuPocDevice.WaitLeftWedgeToHideSyncMenu = false;
                PDSSyncMenuPocDevice.WaitRightWedgeToHideSyncMenu = false;
                EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
            }
            
        }

        /// <summary>
        /// Keeps the left icons active for one second of scaled time after the close starts, then
        /// hides them. The close methods start it, and OpenLeftExpansionArea can stop it before it
        /// finishes.
        /// </summary>
        public System.Collections.IEnumerator DelayHideLeftIconsRoot()
        {
            yield return new WaitForSeconds(1f);
            this.leftIconsRoot.SetActive(false);
        }

        /// <summary>
        /// Right-side counterpart of DelayHideLeftIconsRoot, with the same one-second wait.
        /// </summary>
        public System.Collections.IEnumerator DelayHideRightIconsRoot()
        {
            yield return new WaitForSeconds(1f);
            this.rightIconsRoot.SetActive(false);
        }

        /// <summary>
        /// Each Highlight/Dehighlight pair forwards to the matching hover enter or exit animation.
        /// L1 highlight plays no sound; the other highlights play the sub audio when useAudio is
        /// set. No dehighlight plays audio.
        /// </summary>
        public void HighlightButtonL1()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonL1]");
            this.animationHandler.HoverEnterL1Button();
        }

        public void DehighlightButtonL1()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonL1]");
            this.animationHandler.HoverExitL1Button();
        }

        /// <summary>
        /// L2 through L6 follow the same pattern, each with the sub audio on enter only.
        /// </summary>
        public void HighlightButtonL2()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonL2]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterL2Button();
        }

        public void DehighlightButtonL2()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonL2]");
            this.animationHandler.HoverExitL2Button();
        }

        public void HighlightButtonL3()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonL3]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterL3Button();
        }

        public void DehighlightButtonL3()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonL3]");
            this.animationHandler.HoverExitL3Button();
        }

        public void HighlightButtonL4()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonL4]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterL4Button();
        }

        public void DehighlightButtonL4()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonL4]");
            this.animationHandler.HoverExitL4Button();
        }

        public void HighlightButtonL5()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonL5]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterL5Button();
        }

        public void DehighlightButtonL5()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonL5]");
            this.animationHandler.HoverExitL5Button();
        }

        public void HighlightButtonL6()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonL6]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterL6Button();
        }

        public void DehighlightButtonL6()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonL6]");
            this.animationHandler.HoverExitL6Button();
        }

        /// <summary>
        /// The right side has buttons R1 through R5 only. Their highlights all play the sub audio
        /// when enabled.
        /// </summary>
        public void HighlightButtonR1()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonR1]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterR1Button();
        }

        public void DehighlightButtonR1()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonR1]");
            this.animationHandler.HoverExitR1Button();
        }

        public void HighlightButtonR2()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonR2]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterR2Button();
        }

        public void DehighlightButtonR2()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonR2]");
            this.animationHandler.HoverExitR2Button();
        }

        public void HighlightButtonR3()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonR3]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterR3Button();
        }

        public void DehighlightButtonR3()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonR3]");
            this.animationHandler.HoverExitR3Button();
        }

        public void HighlightButtonR4()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonR4]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterR4Button();
        }

        public void DehighlightButtonR4()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonR4]");
            this.animationHandler.HoverExitR4Button();
        }

        public void HighlightButtonR5()
        {
            Debug.Log("[WedgeExpansion::HighlightButtonR5]");
            if (useAudio)
            {
                SingletonScriptableObject<AudioUiController>.Instance.Play(wedgeSubAudioType, AudioUiController.PointerType.Enter);
            }
            this.animationHandler.HoverEnterR5Button();
        }

        public void DehighlightButtonR5()
        {
            Debug.Log("[WedgeExpansion::DehighlightButtonR5]");
            this.animationHandler.HoverExitR5Button();
        }

        /// <summary>
        /// Plays the close animation only for the sides flagged open and clears their flags. Both
        /// hit targets are always deactivated. Unlike the per-side close methods, it skips the hand
        /// check, the audio, the icon-hide coroutines and the close events, and it ignores the
        /// wait-to-hide flags. Icon roots are left as they are.
        /// </summary>
        public void CloseBothWedges()
        {
            Debug.Log("[WedgeExpansion::CloseBothWedges]");
            if (this.isLeftWedgeOpened)
            {
                this.animationHandler.PlayLeftCloseAnimation();
                this.isLeftWedgeOpened = false;
            }
            this.leftExpansionHitTarget.SetActive(false);

            if (this.isRightWedgeOpened)
            {
                this.animationHandler.PlayRightCloseAnimation();
                this.isRightWedgeOpened = false;
            }
            this.rightExpansionHitTarget.SetActive(false);
        }

        /// <summary>
        /// Changes only whether the two wedge buttons react; the colliders are handled by
        /// EnableWedgeCollider. The null-conditional calls let either button be unassigned in the
        /// inspector.
        /// </summary>
        public void EnableWedges()
        {
            Debug.Log("[PDSWedgeHandler::EnableWedges][Enter]");
            leftWedgeButton?.SetBtnEnable(true);
            rightWedgeButton?.SetBtnEnable(true);
            Debug.Log("[PDSWedgeHandler::EnableWedges][Leave]");
        }

        /// <summary>
        /// Reactivates both wedge colliders. Either collider reference may be left unassigned.
        /// </summary>
        public void EnableWedgeCollider()
        {
            Debug.Log("[PDSWedgeHandler::EnableWedgeCollider][Enter]");
            leftWedgeCollider?.SetActive(true);
            rightWedgeCollider?.SetActive(true);
            Debug.Log("[PDSWedgeHandler::EnableWedgeCollider][Leave]");
        }

        /// <summary>
        /// Makes both wedge buttons non-interactable without touching their colliders or open
        /// state.
        /// </summary>
        public void DisableWedges()
        {
            Debug.Log("[PDSWedgeHandler::DisableWedges][Enter]");
            leftWedgeButton?.SetBtnEnable(false);
            rightWedgeButton?.SetBtnEnable(false);
            Debug.Log("[PDSWedgeHandler::DisableWedges][Leave]");
        }

        /// <summary>
        /// Deactivates both wedge colliders. The buttons' enabled state is left untouched.
        /// </summary>
        public void DisableWedgeCollider()
        {
            Debug.Log("[PDSWedgeHandler::DisableWedgeCollider][Enter]");
            leftWedgeCollider?.SetActive(false);
            rightWedgeCollider?.SetActive(false);
            Debug.Log("[PDSWedgeHandler::DisableWedgeCollider][Leave]");
        }

        /// <summary>
        /// Outside the user's own office, an error changes nothing. Inside it, the wedges are
        /// closed and their buttons and colliders are disabled, until a success event re-enables
        /// them.
        /// </summary>
        private void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[PDSWedgeHandler::OnWebRequestEncounterErrorEvent][Enter]");
            if (this.IsInSelfPersonalOffice())
            {
                this.CloseBothWedges();
                this.DisableWedges();
                this.DisableWedgeCollider();
                rightExpansionHitTarget.SetActive(false);
                leftExpansionHitTarget.SetActive(false);
            }
            Debug.Log("[PDSWedgeHandler::OnWebRequestEncounterErrorEvent][Leave]");
        }

        /// <summary>
        /// Re-enables buttons and colliders only. Wedges closed by an earlier error stay closed
        /// until the user opens them again.
        /// </summary>
        private void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[PDSWedgeHandler::OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            if (this.IsInSelfPersonalOffice())
            {
                this.EnableWedges();
                this.EnableWedgeCollider();
            }
            Debug.Log("[PDSWedgeHandler::OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        /// <summary>
        /// 判斷使用者是不是在自己的辦公室。
        /// 是的話，應該要依照Web Request的結果，來決定Wedge是可使用的還是不可使用。
        /// </summary>
        private bool IsInSelfPersonalOffice()
        {
            // The && chain short-circuits, so SessionData and CurrentFileRoomData are checked for
            // null before their members are read. The result is true only if the room is a
            // personal office, its customScene equals the join manager's
            // PersonalOfficeCustomScene, and its creator is the signed-in account.
            return null != VRMeetingDataManager.instance.SessionData
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice
                && CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene
                && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            
        }

        /// <summary>
        /// Closes both wedges locally, then raises both close events even when neither wedge was
        /// open, so listeners always receive them.
        /// </summary>
        private void OnStatusMenuOpenedEvent(PDSStatusMenuOpenedEvent inEvent)
        {
            Debug.Log("[PDSWedgeHandler::OnStatusMenuOpenedEvent][Enter]");
            this.CloseBothWedges();
            EventBus.TriggerEvent(new PDSCloseRightWedgeEvent());
            EventBus.TriggerEvent(new PDSCloseLeftWedgeEvent());
            Debug.Log("[PDSWedgeHandler::OnStatusMenuOpenedEvent][Leave]");
        }

    }
}
