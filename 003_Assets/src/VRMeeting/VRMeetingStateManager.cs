/*
 * Builds and drives the app-level state machine. On Awake it subscribes to StateToChangeEvent and
 * adds one state component per VRMeetingStateEnum value to its own GameObject. Each component is
 * stored at the slot equal to its enum value and initialized with that id, and then InitAppState
 * is entered. After that, any code that raises StateToChangeEvent drives transitions through
 * SetState. Entering or leaving a state is logged and rebroadcast as GoingToEnterAppStateEvent or
 * ExitedAppStateEvent. A static getter exposes the scene instance, and the cached reference is
 * cleared again on destroy.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting
{
	//VRMeetingStateManager, a singleton instance created by Unity -------------------------
	public class VRMeetingStateManager : IStateManager
	{
		/// <summary>
		/// Cached scene instance. The instance getter fills it lazily, and OnDestroy resets it to
		/// null so that a later lookup searches the scene again.
		/// </summary>
		private static VRMeetingStateManager stateMgr;
		public static VRMeetingStateManager instance
		{
			get
			{
				// Unity's object-to-bool conversion is false both for a null reference and for a
				// destroyed component, so a stale cached instance also triggers a new search.
				if (!stateMgr)
				{
					// Searches the loaded scene for an active VRMeetingStateManager. If several
					// are present, whichever one the search returns is cached and keeps being
					// returned while it lives.
					stateMgr = FindObjectOfType(typeof(VRMeetingStateManager)) as VRMeetingStateManager;

					if (!stateMgr)
					{
						// When nothing is found, the getter returns null and searches again on the
						// next access.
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
		    // Each slot index is the enum value cast to int, so the order of these lines does not
		    // matter. What matters is that the 65 assignments together fill indices 0 to 64
		    // exactly once. For example, a state whose enum value is 3 lands in states[3] and
		    // later receives Init(this, 3). Adding a state means raising the array size and adding
		    // a line here: an index past the end throws, and a slot left empty stays null and
		    // makes the Init loop throw.
		    states[(int)VRMeetingStateEnum.InitAppState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingInitAppState>();
		    states[(int)VRMeetingStateEnum.LoadCommonResourceState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadCommonResourceState>();
		    states[(int)VRMeetingStateEnum.SelectVRNonVRModeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSelectVRNonVRModeState>();
		    states[(int)VRMeetingStateEnum.LoadUserLoginSceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadUserLoginSceneState>();
		    states[(int)VRMeetingStateEnum.CheckAndWaitTellemexState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCheckAndWaitTellemexState>();
		    states[(int)VRMeetingStateEnum.LoadPersonalResourceState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadPersonalResourceState>();
            states[(int)VRMeetingStateEnum.LoadLogoSceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadLogoSceneState>();
			states[(int)VRMeetingStateEnum.LogoState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLogoState>();
            states[(int)VRMeetingStateEnum.LoadLobbySceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadLobbySceneState>();
            states[(int)VRMeetingStateEnum.WaitVrState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitVRState>();
            states[(int)VRMeetingStateEnum.ReleaseNoteState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingReleaseNoteState>();
		    states[(int)VRMeetingStateEnum.SettingState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSettingState>();
		    states[(int)VRMeetingStateEnum.LanguageSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLanguageSelectionState>();
		    states[(int)VRMeetingStateEnum.WelcomeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWelcomeState>();
            states[(int)VRMeetingStateEnum.SetupInstructionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSetupInstructionState>();
            states[(int)VRMeetingStateEnum.SelectAvatarSetupWayState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSelectAvatarSetupWayState>();
            states[(int)VRMeetingStateEnum.WaitForEnterAvatarCodeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitForEnterAvatarCodeState>();
			states[(int)VRMeetingStateEnum.WaitLoginState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitLoginState>();
			states[(int)VRMeetingStateEnum.WaitState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingWaitState>();
			states[(int)VRMeetingStateEnum.PortalState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingPortalState>();
            states[(int)VRMeetingStateEnum.CheckCalibrationDataState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCheckCalibrationDataState>();
		    states[(int)VRMeetingStateEnum.HeightInformationState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingHeightInformationState>();
		    states[(int)VRMeetingStateEnum.RedoHeightInformationState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRedoHeightInformationState>();
			states[(int)VRMeetingStateEnum.PoseSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingPoseSelectionState>();
			states[(int)VRMeetingStateEnum.CalibrationState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCalibrationState>();
		    states[(int)VRMeetingStateEnum.RedoCalibrationState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRedoCalibrationState>();
            states[(int)VRMeetingStateEnum.AvatarConfirmState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarConfirmState>();
            states[(int)VRMeetingStateEnum.AvatarSetupState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarSetupState>();
            states[(int)VRMeetingStateEnum.AvatarHeadSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarHeadSelectionState>();
            states[(int)VRMeetingStateEnum.AvatarOutfitSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarOutfitSelectionState>();
            states[(int)VRMeetingStateEnum.AvatarColorSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingAvatarColorSelectionState>();
		    states[(int)VRMeetingStateEnum.ServerConnectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingServerConnectionState>();
		    states[(int)VRMeetingStateEnum.OnlineLobbyState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingOnlineLobbyState>();
		    states[(int)VRMeetingStateEnum.LoadRoomSceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadRoomSceneState>();
		    states[(int)VRMeetingStateEnum.PostLoadRoomSceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingPostLoadRoomSceneState>();
            states[(int)VRMeetingStateEnum.LoadRoomResourceState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingLoadRoomResourceState>();
		    states[(int)VRMeetingStateEnum.UnloadRoomResourceState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingUnloadRoomResourceState>();
		    states[(int)VRMeetingStateEnum.RoomConnectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRoomConnectionState>();
		    states[(int)VRMeetingStateEnum.RoomDisconnectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRoomDisconnectionState>();
		    states[(int)VRMeetingStateEnum.OnlineRoomState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingOnlineRoomState>();
		    states[(int)VRMeetingStateEnum.ReloadLobbySceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingReloadLobbySceneState>();
            states[(int)VRMeetingStateEnum.ReturnTellemexLoginState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingReturnTellemexLoginState>();
            states[(int)VRMeetingStateEnum.CheckSSOState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSSOCheckState>();
            states[(int)VRMeetingStateEnum.SelectAccountState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingSelectAccountState>();
            #region NewLobby
            // The regions only group lines for reading. These states share the same array and
            // GameObject as the ones above and are initialized by the same loop.
            states[(int)VRMeetingStateEnum.NewLobbyWelcomeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyWelcomeState>();
            states[(int)VRMeetingStateEnum.NewLobbyCheckCalibrationDataState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyCheckCalibrationDataState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarHeadSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarHeadSelectionState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarOutfitSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarOutfitSelectionState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarColorSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarColorSelectionState>();
            states[(int)VRMeetingStateEnum.NewLobbyCheckAvatarAvailableState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyCheckAvatarAvailableState>();
            states[(int)VRMeetingStateEnum.NewLobbyCalibrationState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyCalibrationState>();
            states[(int)VRMeetingStateEnum.NewLobbyLandingState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyLandingState>();
            states[(int)VRMeetingStateEnum.NewLobbyWaitForEnterAvatarCodeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyWaitForEnterAvatarCodeState>();
            states[(int)VRMeetingStateEnum.BootUpScreenState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingBootUpScreenState>();
            states[(int)VRMeetingStateEnum.NewLobbyAvatarSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyAvatarSelectionState>();
            states[(int)VRMeetingStateEnum.CheckFacialTrackingState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingCheckFacialTrackingState>();
            states[(int)VRMeetingStateEnum.NewLobbyForceUpdateAvatarState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingNewLobbyForceUpdateAvatarState>();
			#endregion NewLobby

			#region PersonalOffice
			// For these three entries the enum member prefix differs from the class name prefix,
			// so tracing one of these states from its enum value to its class needs this mapping.
			states[(int)VRMeetingStateEnum.AltatroRoomDisconnectionGoToPortalState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.ViverseRoomDisconnectionGoToPortalState>();
			states[(int)VRMeetingStateEnum.AltatroStartToLoadLofiSceneState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.ViverseStartToLoadLofiSceneState>();
			states[(int)VRMeetingStateEnum.AltatroUnloadRoomResourceGoToPortalState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.ViverseUnloadRoomResourceGoToPortalState>();
			#endregion PersonalOffice

			#region RTM
			states[(int)VRMeetingStateEnum.RTMPersonalOfficeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingRTMPersonalOfficeState>();
			states[(int)VRMeetingStateEnum.DetermineNextRoomState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingDetermineNextRoomState>();
			states[(int)VRMeetingStateEnum.FromPersonalOfficeToNormalMeetingRoomState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingFromPersonalOfficeToNormalMeetingRoomState>();
			states[(int)VRMeetingStateEnum.FromPersonalOfficeToPersonalOfficeState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingFromPersonalOfficeToPersonalOfficeState>();
			#endregion RTM

			#region Viewer
			states[(int)VRMeetingStateEnum.ViewerAvatarSelectionState] = this.gameObject.AddComponent<VRMeeting.States.AppStates.VRMeetingViewerAvatarSelectionState>();
			#endregion Viewer

			// Runs only after every component has been added. Each state is handed the manager and
			// its own slot index, which equals its enum value, and any null slot would throw here.
			for (int i = 0; i < states.Length; i++)
			{
                states[i].Init(this, i);
            }
		}
		
		/// <summary>
		/// Override of the base entry hook. It logs the enum name and broadcasts
		/// GoingToEnterAppStateEvent carrying the numeric id, so other systems can react without
		/// holding the state objects.
		/// </summary>
		protected override void OnEnteringState(int stateId)
		{
			// Casting to the enum gives a readable name in the log. An id with no matching enum
			// member prints as its number instead.
			Debug.Log("[VRMeetingStateManager::OnEnteringState] " + ((VRMeetingStateEnum)stateId).ToString());
			EventBus.TriggerEvent(new GoingToEnterAppStateEvent(stateId));
		}
		
		/// <summary>
		/// Counterpart of the entry hook: it logs and broadcasts ExitedAppStateEvent with the id of
		/// the state that was left.
		/// </summary>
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
            // Subscribes before the states exist and before the first SetState, so a state change
            // request raised after this point reaches the manager. The subscription is removed in
            // OnDestroy.
            EventBus.StartListeningEvent<StateToChangeEvent>(TriggerStateChange);

            // The array must be filled before the first SetState call, whose int argument is the
            // same enum-derived index used for the slots.
            InitStates();
            // InitAppState is the fixed starting state. Later states are reached through
            // StateToChangeEvent via TriggerStateChange or through other SetState calls.
            SetState((int)VRMeetingStateEnum.InitAppState);
        }

        #region Handle Trigger State Change.

        /// <summary>
        /// Passes the requested id to SetState exactly as received; nothing here checks it against
        /// the enum or the array length.
        /// </summary>
        private void TriggerStateChange(StateToChangeEvent stateToChangeEvent)
        {
            SetState(stateToChangeEvent.stateToTransit);
        }
        #endregion Handle Trigger State Change.

        void OnDestroy()
        {
			// Unsubscribes first, so that a StateToChangeEvent raised during teardown does not
			// reach a manager whose slots are being cleared.
			EventBus.StopListeningEvent<StateToChangeEvent>(TriggerStateChange);

			// Releases the manager's references to the current state and to every state component,
			// all of which were added to this same GameObject.
			curState = null;
			for (int i = 0; i < states.Length; i++)
			{
				states[i] = null;
			}
			// Clearing the static makes the next instance access search the scene again instead of
			// holding the destroyed manager.
			stateMgr = null;
		}
		#endregion Events handler
	}
}
