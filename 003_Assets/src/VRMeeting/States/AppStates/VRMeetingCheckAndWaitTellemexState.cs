/*
 * Waits for sign-in before the app goes on. Entry subscribes to the sign-in success event, starts
 * network checking and deinitialises captions, then one frame later asks the login manager to log
 * in if the session has expired. On success it creates or updates the self user record,
 * initialises captions and requests the boot-up screen state. Exit unsubscribes, stops network
 * checking, starts the logger and raises the social-login-complete event.
 */
using System;
using System.Collections;
using UnityEngine;
using CommonComponent;
using CommonComponent.LogManager;
using CommonComponent.Telemetry;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Events.ModerationEvents;
using VRMeeting.Events.SceneConfiguration;
using VRMeeting.Events.UI;
using VRMeeting.Players;
using VRMeeting.Users;
using VRMeeting.VoiceOverIp;

namespace VRMeeting.States.AppStates {
  public class VRMeetingCheckAndWaitTellemexState : IState {
    public override void EnterState() {
      Debug.Log("[VRMeetingCheckAndWaitTellemexState::EnterState] Don't invoke Tellemex.Api.Init nor check DRM");

      EventBus.StartListeningEvent<SigninSuccessEvent>(OnSigninSuccessEvent);
      // The coroutine delays the login call by one frame.
      StartCoroutine(LoginUserIfExpiredCoroutine());
      VRMeetingNetworkCheckingManager.instance.StartChecking();

      CaptionManager.instance.DeinitByViverse();
    }

    public override void ExitState() {
      Debug.Log("[VRMeetingCheckAndWaitTellemexState::ExitState]");

      //**** start logging after tellemex login completes ****//
      EventBus.StopListeningEvent<SigninSuccessEvent>(OnSigninSuccessEvent);
      VRMeetingNetworkCheckingManager.instance.StopChecking();
      LogManager.instance.StartLogger();

      // Raised in ExitState, whatever leads out of this state.
      EventBus.TriggerEvent(new LoginSocialCompleteEvent());
    }

    public override void UpdateState() {
    }

    IEnumerator LoginUserIfExpiredCoroutine() {
      yield return null;
      LoginUserIfExpired();
    }

    void LoginUserIfExpired() {
      Debug.Log("[VRMeetingCheckAndWaitTellemexState::LoginUserIfExpired]");
      VRMeetingUserLoginManager.instance.LoginUserIfExpired();
    }

    void OnSigninSuccessEvent(SigninSuccessEvent evt) {
      Debug.Log("[VRMeetingCheckAndWaitTellemexState::OnSigninSuccessEvent]");
      CreateSelfUserData();
      CaptionManager.instance.InitByViverse();
      GotoNextState();
    }

    void GotoNextState() {
      Debug.Log("[VRMeetingCheckAndWaitTellemexState::GotoNextState]");
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.BootUpScreenState));
    }

    void CreateSelfUserData() {
      Debug.Log("[VRMeetingCheckAndWaitTellemexState][CreateSelfUserData][Enter]");
      string account_id = SocialManager.instance.GetLoggedAccountId();
      // An empty or null account id is replaced by a random GUID, so the user record always gets
      // an id.
      if(string.IsNullOrEmpty(account_id)) {
        Debug.LogError("[VRMeetingCheckAndWaitTellemexState][CreateSelfUserData] playerID is null or empty, generate a random one");
        account_id = System.Guid.NewGuid().ToString();
      }

      // Tracking is judged from the dominant-hand controller. A 6DoF controller maps to 6DoF
      // controller tracking; any other type maps to 3DoF HMD tracking.
      ControllerTrackingType dominantHandControllerTrackingType = (VRSystem.instance.RightControllerManager.isDominantHand)
        ? VRSystem.instance.RightControllerManager.TrackingType()
        : VRSystem.instance.LeftControllerManager.TrackingType();
      UserDeviceTrackingMethod controllerTrackingMethod = (dominantHandControllerTrackingType == ControllerTrackingType.Tracking6Dof) ? UserDeviceTrackingMethod._6DoFControllerTracking : UserDeviceTrackingMethod._3DoFHMDTracking;

      // For an existing self user, only the id and the tracking method are refreshed, and the rest
      // of the record is kept.
      if (VRMeetingDataManager.instance.UsersData.Me != null) {
        Debug.Log("[VRMeetingCheckAndWaitTellemexState][CreateSelfUserData] User data existed before, but user login again, need to generate GUID again.");
        VRMeetingDataManager.instance.UsersData.Me.Profile.Id = account_id;
        VRMeetingDataManager.instance.UsersData.Me.ControllerTrackingMethod = controllerTrackingMethod;
        return;
      }

      Debug.Log("[VRMeetingCheckAndWaitTellemexState][CreateSelfUserData] Randomly generated self user id: " + account_id);
      // The new record is marked online and as this user, with the current headset device and the
      // tracking pose.
      VRMeetingDataManager.instance.UsersData.AddUser(
        account_id,
        string.Empty,
        string.Empty,
        UserStatus.Online, 
        UserRelationship.Myself,
        VRSystem.instance.CurrentHeadSetDevice,
        controllerTrackingMethod,
        VRAvatar.AvatarPoseState.TrackingPose,
        null,
        0.0f,
        0.0f,
        0.0f,
        false,
        false,
        false,
        ESyncPaidType.Unkown, true, false, false, false, false, "", 0, false, false, false, 0);

      Debug.Log("[VRMeetingCheckAndWaitTellemexState][CreateSelfUserData][Leave]");
    }
  }
} // namespace VRMeeting.States.AppStates
