using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting
{
	//VRMeetingStateManager, a singleton instance created by Unity -------------------------
	public class VRMeetingStateManager : IStateManager
	{
		private static VRMeetingStateManager stateMgr;
		public static VRMeetingStateManager instance
		{
			get
			{
				if (!stateMgr)
				{
					stateMgr = FindObjectOfType(typeof(VRMeetingStateManager)) as VRMeetingStateManager;

					if (!stateMgr)
					{
						Debug.LogError("There need to be one active VRMeetingStateManager script on a GameObject in your scene.");
					}
				}

				return stateMgr;
			}
		}

		public override void InitStates()
		{
            //---------------------------------------------------------
            // Init states.
            //---------------------------------------------------------

            states = new IState[65];
		    states[(int)VRMeetingStateEnum.InitApp] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingInitAppState>();
		    states[(int)VRMeetingStateEnum.LoadCommonResource] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadCommonResourceState>();
		    states[(int)VRMeetingStateEnum.SelectVRNonVRMode] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSelectVRNonVRModeState>();
		    states[(int)VRMeetingStateEnum.LoadUserLoginScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadUserLoginSceneState>();
		    states[(int)VRMeetingStateEnum.WaitTellemex] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCheckAndWaitTellemexState>();
		    states[(int)VRMeetingStateEnum.LoadPersonalResource] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadPersonalResourceState>();
            states[(int)VRMeetingStateEnum.LoadLogoScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadLogoSceneState>();
			states[(int)VRMeetingStateEnum.ShowLogo] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLogoState>();
            states[(int)VRMeetingStateEnum.LoadLobbyScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadLobbySceneState>();
            states[(int)VRMeetingStateEnum.WaitVR] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitVRState>();
            states[(int)VRMeetingStateEnum.ReleaseNote] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingReleaseNoteState>();
		    states[(int)VRMeetingStateEnum.Setting] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSettingState>();
		    states[(int)VRMeetingStateEnum.SelectLanguage] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLanguageSelectionState>();
		    states[(int)VRMeetingStateEnum.Welcome] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWelcomeState>();
            states[(int)VRMeetingStateEnum.SetupInstruction] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSetupInstructionState>();
            states[(int)VRMeetingStateEnum.AvatarSetupWay] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSelectAvatarSetupWayState>();
            states[(int)VRMeetingStateEnum.EnterAvatarCode] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitForEnterAvatarCodeState>();
			states[(int)VRMeetingStateEnum.AvatarSetupLogin] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitLoginState>();
			states[(int)VRMeetingStateEnum.AvatarSetupWait] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitState>();
			states[(int)VRMeetingStateEnum.Portal] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingPortalState>();
            states[(int)VRMeetingStateEnum.CheckCalibrationData] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCheckCalibrationDataState>();
		    states[(int)VRMeetingStateEnum.HeightInformation] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingHeightInformationState>();
		    states[(int)VRMeetingStateEnum.RedoHeightInformation] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRedoHeightInformationState>();
			states[(int)VRMeetingStateEnum.PoseSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingPoseSelectionState>();
			states[(int)VRMeetingStateEnum.Calibration] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCalibrationState>();
		    states[(int)VRMeetingStateEnum.RedoCalibration] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRedoCalibrationState>();
            states[(int)VRMeetingStateEnum.AvatarConfirm] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarConfirmState>();
            states[(int)VRMeetingStateEnum.AvatarSetup] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarSetupState>();
            states[(int)VRMeetingStateEnum.AvatarHeadSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarHeadSelectionState>();
            states[(int)VRMeetingStateEnum.AvatarOutfitSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarOutfitSelectionState>();
            states[(int)VRMeetingStateEnum.AvatarColorSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarColorSelectionState>();
		    states[(int)VRMeetingStateEnum.ServerConnection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingServerConnectionState>();
		    states[(int)VRMeetingStateEnum.OnlineLobby] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingOnlineLobbyState>();
		    states[(int)VRMeetingStateEnum.LoadRoomScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadRoomSceneState>();
		    states[(int)VRMeetingStateEnum.PostLoadRoomScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingPostLoadRoomSceneState>();
            states[(int)VRMeetingStateEnum.LoadRoomResource] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadRoomResourceState>();
		    states[(int)VRMeetingStateEnum.UnloadRoomResource] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingUnloadRoomResourceState>();
		    states[(int)VRMeetingStateEnum.RoomConnection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRoomConnectionState>();
		    states[(int)VRMeetingStateEnum.RoomDisconnection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRoomDisconnectionState>();
		    states[(int)VRMeetingStateEnum.OnlineRoom] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingOnlineRoomState>();
		    states[(int)VRMeetingStateEnum.ReloadLobbyScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingReloadLobbySceneState>();
            states[(int)VRMeetingStateEnum.ReturnTellemexLogin] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingReturnTellemexLoginState>();
            states[(int)VRMeetingStateEnum.SSOCheck] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSSOCheckState>();
            states[(int)VRMeetingStateEnum.SelectAccount] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSelectAccountState>();
            #region NewLobby
            states[(int)VRMeetingStateEnum.NewLobbyWelcome] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyWelcomeState>();
            states[(int)VRMeetingStateEnum.NewLobbyCheckCalibrationData] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyCheckCalibrationDataState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarHeadSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarHeadSelectionState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarOutfitSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarOutfitSelectionState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarColorSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarColorSelectionState>();
            states[(int)VRMeetingStateEnum.NewLobbyCheckAvatarAvailable] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyCheckAvatarAvailableState>();
            states[(int)VRMeetingStateEnum.NewLobbyCalibration] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyCalibrationState>();
            states[(int)VRMeetingStateEnum.NewLobbyLanding] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyLandingState>();
            states[(int)VRMeetingStateEnum.NewLobbyWaitForEnterAvatarCode] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyWaitForEnterAvatarCodeState>();
            states[(int)VRMeetingStateEnum.BootUpScreen] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingBootUpScreenState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarSelectionState>();
            states[(int)VRMeetingStateEnum.CheckFacialTracking] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCheckFacialTrackingState>();
            states[(int)VRMeetingStateEnum.NewLobbyForceUpdateAvatar] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyForceUpdateAvatarState>();
			#endregion NewLobby

			#region PersonalOffice
			states[(int)VRMeetingStateEnum.ViverseRoomDisconnectionGoToPortal] = this.gameObject.AddComponent<VRMeeting.States.AppStates.ViverseRoomDisconnectionGoToPortalState>();
			states[(int)VRMeetingStateEnum.ViverseStartToLoadLofiScene] = this.gameObject.AddComponent<VRMeeting.States.AppStates.ViverseStartToLoadLofiSceneState>();
			states[(int)VRMeetingStateEnum.ViverseUnloadRoomResourceGoToPortal] = this.gameObject.AddComponent<VRMeeting.States.AppStates.ViverseUnloadRoomResourceGoToPortalState>();
			#endregion PersonalOffice

			#region RTM
			states[(int)VRMeetingStateEnum.RTMPersonalOffice] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRTMPersonalOfficeState>();
			states[(int)VRMeetingStateEnum.DetermineNextMeetingRoom] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingDetermineNextRoomState>();
			states[(int)VRMeetingStateEnum.FromPersonalOfficeToNormalMeetingRoom] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingFromPersonalOfficeToNormalMeetingRoomState>();
			states[(int)VRMeetingStateEnum.FromPersonalOfficeToPersonalOffice] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingFromPersonalOfficeToPersonalOfficeState>();
			#endregion RTM

			#region Viewer
			states[(int)VRMeetingStateEnum.AvatarViewerSelection] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingViewerAvatarSelectionState>();
			#endregion Viewer

			for (int i = 0; i < states.Length; i++)
			{
                states[i].Init(this, i);
            }
		}
		
		protected override void OnEnteringState(int stateId)
		{
			Debug.Log("[VRMeetingStateManager::OnEnteringState] " + ((VRMeetingStateEnum)stateId).ToString());
			EventBus.TriggerEvent(new GoingToEnterAppStateEvent(stateId));
		}
		
		protected override void OnExitedState(int stateId)
		{
			Debug.Log("[VRMeetingStateManager::OnExitedState] " + ((VRMeetingStateEnum)stateId).ToString());
            EventBus.TriggerEvent(new ExitedAppStateEvent(stateId));
		}

        //--------------------------------------------------------
        // Event handler.
        //--------------------------------------------------------
        #region Events handler
        void Awake()
        {
            EventBus.StartListeningEvent<StateToChangeEvent>(TriggerStateChange);

            InitStates();
            SetState((int)VRMeetingStateEnum.InitApp);
        }

        #region Handle Trigger State Change.

        private void TriggerStateChange(StateToChangeEvent stateToChangeEvent)
        {
            SetState(stateToChangeEvent.stateToTransit);
        }
        #endregion Handle Trigger State Change.

        void OnDestroy()
        {
			EventBus.StopListeningEvent<StateToChangeEvent>(TriggerStateChange);

			curState = null;
			for (int i = 0; i < states.Length; i++)
			{
				states[i] = null;
			}
			stateMgr = null;
		}
		#endregion Events handler
	}
}
