/*
 * Runs the avatar choosing step. On entry it subscribes to forced-calibration and avatar-loaded
 * events, spawns the selection menu and preselects the user's saved avatar index. Menu callbacks
 * write each choice into the user's avatar info and rebuild or recolour the self avatar. Back
 * destroys the avatar and requests calibration; Confirm uploads the avatar data and requests the
 * new-lobby landing or the wait-login state. The entry coroutine and the colour callback share
 * isInSetupState and isMenuOpening, and ExitState clears isInSetupState so a pending coroutine
 * stops without touching the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Events.Voice;
using VRMeeting.Users;
using VRMeeting.Avatar;
using VRAvatar;
using VRMeeting.Menu;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.ModerationEvents;
using VRMeeting.VerseHome.LoadingProgress;

namespace VRMeeting.States.AppStates {
  public class VRMeetingAvatarSetupState : IState {
    /// <summary>
    /// Holds the menu opened last; the close path detaches handlers from it, and the
    /// forced-calibration path closes it only when it is non-null.
    /// </summary>
    AvatarSelectionMenuController avatarSelectionMenuController;
    /// <summary>
    /// Turns true one frame after entry and false in ExitState; the entry coroutine uses it to stop
    /// waiting and to skip the palette update once the state has been left.
    /// </summary>
    bool isInSetupState;
    /// <summary>
    /// True from opening until the first colour callback, which is taken as the menu's own initial
    /// mark and replaced by the saved colour.
    /// </summary>
    bool isMenuOpening;

    /// <summary>
    /// Entry runs as a coroutine so that the wait for the first colour callback can span frames.
    /// </summary>
    public override void EnterState() {
      StartCoroutine(EnterAvatarSetupStateCoroutine());
    }

    /// <summary>
    /// The menu is not closed here: the Back, Confirm and forced paths close it before they request
    /// a state change.
    /// </summary>
    public override void ExitState() {
      isInSetupState = false;
      EventBus.StopListeningEvent<ForceToCalibrationStateEvent>(ForceToCalibrationState);
      EventBus.StopListeningEvent<AvatarLoadedEvent>(OnSelfAvatarLoaded);
    }

    public override void UpdateState() {
    }

    public void DestroySelfAvatar() {
      VRMeetingAvatarManager.instance.DestroySelfAvatar();
    }

    public void OpenAvatarSelectionMenu() {
      // Spawned 2.827 units along negative z and turned 180 degrees about the vertical axis, with
      // the same pose the calibration menu uses.
      GameObject avatarSelectionMenu = Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.avatarSelectionMenuPrefab, new Vector3 (0, 0, -2.827f), Quaternion.Euler (new Vector3(0, 180, 0)));
      avatarSelectionMenuController = avatarSelectionMenu.GetComponent<AvatarSelectionMenuController>();
      // CloseAvatarSelectionMenu removes these same four handlers, so every open must be paired
      // with a close.
      avatarSelectionMenuController.AvatarSelectedCallback += OnAvatarSelected;
      avatarSelectionMenuController.ConfirmClickedCallback += OnAvatarSelectionConfirmed;
      avatarSelectionMenuController.BackClickedCallback += OnAvatarSelectionBacked;
      avatarSelectionMenuController.ColorPaletteClickedCallback += OnColorSelected;
      // Set before Open so that a palette callback raised by the opening is recognised as such.
      isMenuOpening = true;
      avatarSelectionMenuController.Open();
    }

    IEnumerator EnterAvatarSetupStateCoroutine() {
      EventBus.StartListeningEvent<ForceToCalibrationStateEvent>(ForceToCalibrationState);
      EventBus.StartListeningEvent<AvatarLoadedEvent>(OnSelfAvatarLoaded);
      OpenAvatarSelectionMenu();
      avatarSelectionMenuController.SelectAvatar(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex);
      yield return null;
      // Set only after one frame has passed.
      isInSetupState = true;
      // The opening marks the palette's first colour: the avatar's colour is marked once it is done.
      yield return new WaitWhile(() => isInSetupState && isMenuOpening);
      if (isInSetupState) {
        // Passing true lets the search find the view even if it is inactive.
        avatarSelectionMenuController.GetComponentInChildren<AvatarSelectionMenuView>(true).UpdateColorPaletteState(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.ClothColor);
      }
    }

    // Every self avatar built in the choice (the first and one of another avatar picked) wears the chosen colour.
    void OnSelfAvatarLoaded(AvatarLoadedEvent eventArg) {
      VRMeetingAvatarManager.instance.SetSelfClothColor(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.ClothColor);
    }

    void OnColorSelected(Color color) {
      // The menu opens on the palette's first colour: the avatar's saved colour is kept instead, so a plain confirm keeps it.
      if (isMenuOpening && ColorUtility.TryParseHtmlString("#" + VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyColor, out Color savedColor)) {
        // This applies only when the stored hex, kept without '#', parses: a stored "3366CC" is
        // read as "#3366CC". If it does not parse, the menu's colour stands.
        color = savedColor;
      }
      // Cleared on every call, so later picks pass through unchanged and the entry coroutine's
      // wait ends.
      isMenuOpening = false;
      VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.ClothColor = color;
      // Stored as six hex digits with no '#' and no alpha, which matches the "#"-prefixed parse
      // above.
      VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData.upperBodyColor = ColorUtility.ToHtmlStringRGB(color);
      VRMeetingAvatarManager.instance.SetSelfClothColor(color);
      Debug.Log("Selected avatar color: " + color);
    }

    void OnAvatarSelected(int selectedAvatarIndex) {
      // Creator data is refreshed only for a different index, so reselecting the current avatar
      // keeps its customization.
      if (selectedAvatarIndex != VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex) {
        VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(selectedAvatarIndex);
      }
      VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = selectedAvatarIndex;
      // The self avatar is rebuilt at the origin on each selection; OnSelfAvatarLoaded then
      // applies the saved colour to it.
      VRMeetingAvatarManager.instance.CreateSelfAvatar(selectedAvatarIndex, Vector3.zero, Quaternion.identity, false, false, false);
    }

    void OnAvatarSelectionBacked() {
      DestroySelfAvatar();
      CloseAvatarSelectionMenu();
      GotoCalibrationState();
    }

    void OnAvatarSelectionConfirmed() {
      CloseAvatarSelectionMenu();
      // When the creator has no current data, the upload runs without copying in the
      // customization.
      if (VRMeetingAvatarCreatorManager.instance.CurrentAvatarData != null) {
        VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData;
      }
      // On a successful upload, the data is uploaded again as activated; both failures only log an
      // error. The state change below is requested without waiting for either.
      VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarData(
        avatarData => VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(() => { }, Debug.LogError), Debug.LogError);
      // Started for the new lobby: its landing, as the pose selection leads there on a headset.
      if (ExtendArgumentUtils.IsContainArgument(ExtendArgument.NewLobby)) {
        EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.NewLobbyLandingState));
        return;
      }
      GotoWaitLoginState();
    }

    void CloseAvatarSelectionMenu() {
      avatarSelectionMenuController.AvatarSelectedCallback -= OnAvatarSelected;
      avatarSelectionMenuController.ConfirmClickedCallback -= OnAvatarSelectionConfirmed;
      avatarSelectionMenuController.BackClickedCallback -= OnAvatarSelectionBacked;
      avatarSelectionMenuController.ColorPaletteClickedCallback -= OnColorSelected;
      avatarSelectionMenuController.Close();
      // The menu object is destroyed only after its handlers are detached and it is closed.
      Destroy(avatarSelectionMenuController.gameObject);
    }

    /// <summary>
    /// Heard through the event bus while this state is active; the menu is closed only if one was
    /// opened.
    /// </summary>
    public void ForceToCalibrationState(ForceToCalibrationStateEvent eventArg) {
      DestroySelfAvatar();
      if (avatarSelectionMenuController != null) {
        CloseAvatarSelectionMenu();
      }
      GotoCalibrationState();
    }

    void GotoWaitLoginState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitLoginState));
    }

    void GotoCalibrationState() {
      EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.CalibrationState));
    }

    bool SafeToRestartVoipMode(bool pauseStatus) {
      return isInSetupState && NativeAudioManager.instance != null && !pauseStatus && !NativeAudioManager.instance.IsVoipMode();
    }
  }
}
