/*
 * Settles whether the app runs in VR or non-VR viewer mode, then moves to the login scene once
 * conditions are met. EnterState subscribes to the selection event, starts a waiting coroutine,
 * and decides at once on mobile VR platforms, on machines with no VR device, or when a headset is
 * already worn; otherwise it shows the basic info canvas and waits. The readyGotoNextState flag is
 * written by EnterState, UpdateState and the selection handler, and is polled by the coroutine.
 * ExitState unsubscribes, records the headset device and sets laser pointers and input for the
 * chosen mode.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingSelectVRNonVRModeState : IState
    {
        /// <summary>
        /// Set once the mode is settled; the coroutine will not pass its second wait until this is
        /// true.
        /// </summary>
        private bool readyGotoNextState = false;

        public override void EnterState()
        {
            EventBus.StartListeningEvent<SelectVRNonVRModeEvent>(OnSelectVRNonVRMode);
            // The coroutine is started before the branches, so it also runs on the early-return
            // paths below.
            StartCoroutine(CheckCurrentDBCount());

            // On WaveVR and OculusVRMobile VR mode is forced without asking the user.
            if (VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.WaveVR || VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.OculusVRMobile)
            {
                EventBus.TriggerEvent(new ViewerModeCanvasDisplayEvent(ViewerModeCanvasDisplayEvent.CanvasType.BasicInfoCanvas, false));
                VRSystem.instance.SetNonVRMode(false);
                readyGotoNextState = true;
                return;
            }
            else
            {
                // With no VR device the mode is not set here, so whatever IsNonVRMode already
                // holds is kept.
                if (!VRSystem.instance.HasVRDevice)
                {
                    //If this device can't turn on VR. we don't need to enter basic infor screen and return;
                    Debug.Log("[VRMeetingSelectVRNonVRModeState::EnterState] VRSystem.instance.HasVRDevice is false, go to next state immediately");
                    EventBus.TriggerEvent(new ViewerModeCanvasDisplayEvent(ViewerModeCanvasDisplayEvent.CanvasType.BasicInfoCanvas, false));
                    readyGotoNextState = true;
                    return;
                }
                else if (VRSystem.instance.HmdManager.IsWearingHeadset())
                {
                    //If Wearing headset , we don't need to wait for a selection;
                    Debug.Log("[VRMeetingSelectVRNonVRModeState::EnterState] IsWearingHeadset true, go to next state immediately");
                    EventBus.TriggerEvent(new ViewerModeCanvasDisplayEvent(ViewerModeCanvasDisplayEvent.CanvasType.BasicInfoCanvas, false));                                   
                    VRSystem.instance.SetNonVRMode(false);                    
                    readyGotoNextState = true;
                    return;
                }
            }
            // Reached only when a VR device exists and no headset is worn yet, so the user is
            // shown the choice.
            EventBus.TriggerEvent(new ViewerModeCanvasDisplayEvent(ViewerModeCanvasDisplayEvent.CanvasType.BasicInfoCanvas, true));
        }

        public override void UpdateState()
        {
            //Check this after enter state cuz wearing state may not update in the same frame.
            if (!readyGotoNextState) 
            {
                // Polled every frame while undecided, so putting the headset on later selects VR
                // mode without a click.
                if (VRSystem.instance.HmdManager.IsWearingHeadset())
                {
                    //If Wearing headset , we don't need to enter basic infor screen and return;
                    Debug.Log("[VRMeetingSelectVRNonVRModeState::UpdateState] IsWearingHeadset true, go to next state immediately");                    
                    VRSystem.instance.SetNonVRMode(false);                    
                    readyGotoNextState = true;
                }
            }
        }

        public override void ExitState()
        {
            EventBus.StopListeningEvent<SelectVRNonVRModeEvent>(OnSelectVRNonVRMode);
            // Copied on exit, after the mode is final.
            VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice = VRSystem.instance.CurrentHeadSetDevice;
            // Non-VR mode turns off both pointers and the ray and disables input; VR mode turns
            // both pointers on.
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent(new ViewerModeActiveLaserPointerEvent(false, Hand.RIGHT));
                EventBus.TriggerEvent(new ViewerModeActiveLaserPointerEvent(false, Hand.LEFT));
                EventBus.TriggerEvent(new ViewerModeControlLaserRayVisibleEvent(false));
                IInputManager.DisableInput(true);
            }
            else
            {
                EventBus.TriggerEvent(new ViewerModeActiveLaserPointerEvent(true, Hand.RIGHT));
                EventBus.TriggerEvent(new ViewerModeActiveLaserPointerEvent(true, Hand.LEFT));
            }
        }

        private void OnSelectVRNonVRMode(SelectVRNonVRModeEvent nowEvent)
        {
            // The mode comes from the event, and the flag lets the coroutine proceed on a later
            // frame.
            VRSystem.instance.SetNonVRMode(nowEvent.isNonVRMode);
            readyGotoNextState = true;
            Debug.Log("[VRMeetingSelectVRNonVRModeState::onSelectVRNonVRMode] VRSystem.instance.IsNonVRMode is " + VRSystem.instance.IsNonVRMode);
        }

        private IEnumerator CheckCurrentDBCount()
        {
            // Waits one frame before reading the overlay menu count.
            yield return null;
            Debug.Log("[VRMeetingSelectVRNonVRModeState]: Check current overlay menu count...");
            // The waits run in order: no overlay menus open, then the mode settled, then both
            // prefab sets loaded. A selection made while an overlay is open is not acted on until
            // the overlays close.
            while (VRMeetingControllerLaserPointerManager.instance.GetCurrentOverlayMenuCount() != 0)
            {
                yield return null;
            };
            Debug.Log("[VRMeetingSelectVRNonVRModeState]: No overlay menu exist, wait for vr non-vr select.");
            while (!readyGotoNextState)
            {
                yield return null;
            };
            Debug.Log("[VRMeetingSelectVRNonVRModeState]: VR non-VR selected, wait for common prefab and lobby prefab loaded.");
            while (!VRMeetingPrefabManager.instance.IsCommonPrefabLoaded || !VRMeetingPrefabManager.instance.IsLobbyPrefabLoaded)
            {
                yield return null;
            };
            Debug.Log("[VRMeetingSelectVRNonVRModeState]: Go to next state.");
            GotoNextState();
        }

        private void GotoNextState()
        {
            // Frame rate is chosen from the current visual quality setting.
            if (VRSystem.instance.IsNonVRMode)
            {
                NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(QualityUtils.GetCurrentVisualQuality());
                VRMeetingAudioMixerManager.instance.SetVolume("Sound2D-2", 0.0f); //Disable Transition Bgm volume in Non-VR mode
            }
            // Applies in both modes, whenever a fast pass ticket is present.
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMute(true); //Disable environment volume When join by fastpass ticket.
            }
            if (VRSystem.instance.IsNonVRMode)
            {
                //In viewer mode, we don't show friend graph because it is messy.
                AddressBookUtils.IsSupportFriendGraph = false;
            }
            // The business community flag is only ever cleared here. China SKU clears it on any
            // device; elsewhere it is cleared unless the device is PurePc or PureMacOS, and in
            // those two cases its earlier value is left as is.
            if (Version.IsChinaSku)
            {
                AddressBookUtils.IsSupportBusinessCommunity = false;
            }
            else
            {
                //Support business community only on pure PC and macOS devices.
                if (VRSystem.instance.CurrentHeadSetDevice != VRHeadSetDevice.PurePc && VRSystem.instance.CurrentHeadSetDevice != VRHeadSetDevice.PureMacOS)
                {
                    AddressBookUtils.IsSupportBusinessCommunity = false;
                }
            }
            Debug.Log($"[VRMeetingSelectVRNonVRModeState][GotoNextState] Support business community: {AddressBookUtils.IsSupportBusinessCommunity}");
            // Posted only after the coroutine's three waits have passed.
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.LoadUserLoginSceneState));
        }
    }
}
