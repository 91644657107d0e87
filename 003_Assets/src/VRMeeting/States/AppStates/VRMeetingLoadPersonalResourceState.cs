using System;
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.Dialog;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.SavedData;
using VRMeeting.States;
using VRMeeting.Altatro.BusinessCommunity;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.NoneVR.UICanvas;
using SmartLocalization;


namespace VRMeeting.States.AppStates {
	public class VRMeetingLoadPersonalResourceState : IState {
		private bool isGetUserPaidType;
		private bool isLegalAgreementChecked;
		private bool isUsageTrackingAgreementChecked;
		private bool isGetAvatarProfile;
		private bool isCheckCommunityServiceLegal;
		private bool isCheckBusinessCommunityServiceLegal;
		private bool isChangeLanguageComplete;
		private bool isStaySigninChecked;
		private bool isRetriveAppUsageTracking;
		private bool isRetriveAppUsageSetting;
		private Vector3 loginMenuPos;

		public override void EnterState() {
			isGetUserPaidType = false;
			isLegalAgreementChecked = false;
			isGetAvatarProfile = false;
			isCheckCommunityServiceLegal = !AddressBookUtils.IsSupportFriendGraph;

			if (VRMeetingDataManager.instance.UsersData.Me != null && string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Id)) {
				var tempAccountId = SocialManager.instance.GetLoggedAccountId();
				if (String.IsNullOrEmpty(tempAccountId)) {
					Debug.LogError($"[VRMeetingLoadPersonalResourceState][EnterState] tempAccountId is null or empty, generate a random one");
					tempAccountId = Guid.NewGuid().ToString();
				}
				Debug.Log($"[VRMeetingLoadPersonalResourceState][EnterState] Player ID is empty, generate it.");
				VRMeetingDataManager.instance.UsersData.Me.Profile.Id = tempAccountId;
			}

			EventBus.StartListeningEvent<NewLobbyVersionCheckEvent>(OnVersionCheckUIClickedEvent);
			EventBus.StartListeningEvent<StaySigninCompleteEvent>(OnStaySigninCompleteEvent);

			VRMeetingUserLoginManager.instance.GetUserPaidTypeCallback +=
				OnGetUserPaidTypeCallback;

			VRMeetingUserLoginManager.instance.RegisterDeviceCallback += OnRegisterDeviceCallback;

			VRMeetingUserLoginManager.instance.GerUserPaidType();
			VRMeetingUserLoginManager.instance.DoDeviceRegister();

				VRMeetingDataManager.instance.RequestIPData();


			if (!AddressBookUtils.IsSupportFriendGraph)
			{
				Debug.Log("[VRMeetingLoadPersonalResourceState][EnterState] Friend graph is disabled. Get Viverse World display name.");
				VRMeetingUserLoginManager.instance.GetViverseWorldUserName();
			}
			else
			{
				VRMeetingAddressBookDataManager.instance.InitFriendGraphSession();

				CheckCommunityServiceLegal();
			}

			if (AddressBookUtils.IsSupportBusinessCommunity)
            {
				isCheckBusinessCommunityServiceLegal = false;
				VRMeetingVFBCommunityManager.instance.InitBusinessFriendGraphSession();

				CheckBusinessCommunityServiceLegal();
            }
			else
            {
				isCheckBusinessCommunityServiceLegal = true;
            }
        }

		public override void ExitState() {
			VRMeetingUserLoginManager.instance.GetUserPaidTypeCallback -=
				OnGetUserPaidTypeCallback;
			VRMeetingUserLoginManager.instance.RegisterDeviceCallback -= OnRegisterDeviceCallback;

			EventBus.StopListeningEvent<NewLobbyVersionCheckEvent>(OnVersionCheckUIClickedEvent);
			EventBus.StopListeningEvent<StaySigninCompleteEvent>(OnStaySigninCompleteEvent);
		}

		public override void UpdateState() {
		}

		private void OnGetUserPaidTypeCallback() {
			if (!VRSystem.instance.IsNonVRMode &&
			          VRMeetingDataManager.instance.UsersData.Me.UserPaidType ==
			          ESyncPaidType.Invalid) {
				Debug.LogError("Can't get user paid info, force set to pro type");
				VRMeetingDataManager.instance.UsersData.Me.UserPaidType = ESyncPaidType.XR_Suite;
			}

			Debug.LogFormat("Get user paird type {0}",
				VRMeetingDataManager.instance.UsersData.Me.UserPaidType);
			isGetUserPaidType = true;
			GotoNextState();

		}

		private void OnRegisterDeviceCallback() {
			Debug.Log("[VRMeetingLoadPersonalResourceState:OnRegisterDeviceCallback]");

			Debug.Log(
				"[VRMeetingLoadPersonalResourceState:OnRegisterDeviceCallback]: Check is server maintaining");

			VRMeetingVersionControlManager.instance.RequestViverseBusinessMaintenance(OnRequestViverseBusinessMaintenance);
		}

		private void OnRequestViverseBusinessMaintenance() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnRequestViverseBusinessMaintenance]");

			GetPersonalSavedData();
			this.RetriveApplicationUsageTracking();
		}


		private void GetPersonalSavedData() {
            Debug.Log("[VRMeetingLoadPersonalResourceState:GetPersonalSavedData]");

			var personalSavedDataHandler = VRMeetingDataManager.instance.PersonalSavedData;
			personalSavedDataHandler.LoadDataCallback += this.OnLoadPersonalData;
			VRMeetingDataManager.instance.PersonalSavedData.LoadDataFromServer();
		}

		private void OnLoadPersonalData(bool value) {
			this.StartCoroutine(this.OnLoadPersonalDataCoroutine(value));
		}

		private IEnumerator OnLoadPersonalDataCoroutine(bool value)
        {
			Debug.LogFormat("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] value:{0}", value);
			var personalSavedDataHandler = VRMeetingDataManager.instance.PersonalSavedData;
			personalSavedDataHandler.LoadDataCallback -= this.OnLoadPersonalData;

			var needSaveDataToServer = false;
			if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.HasLoginedAccount == true)
			{
				EventBus.TriggerEvent(new TelemetryUserTypeEvent(false));
			}
			else
			{
				Debug.Log("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] The user is a new user.");
				VRMeetingDataManager.instance.PersonalSavedData.TotalData.HasLoginedAccount = true;
				needSaveDataToServer = true;
				EventBus.TriggerEvent(new TelemetryUserTypeEvent(true));
			}

			VRMeetingAudioMixerManager.instance.SetEnvironmentSoundVolumeAndSavePlayerPrefs(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundVolume);
			VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMuteAndSavePlayerPrefs(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundMute);
			if (ExtendArgumentUtils.BHasFastPassTicket)
			{
				VRMeetingAudioMixerManager.instance.SetEnvironmentSoundMute(true);
			}


			// Adjust to compatible with old QALITY system
			if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality == (int)VisualQuality.Auto)
			{
				VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.ResetVisualQuality();
				needSaveDataToServer = true;
				QualityUtils.SetVisualQuality(VisualQuality.Low);
			}
			// sync visual quality level according to the account setting.
			else if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality != (int)QualityUtils.GetCurrentVisualQuality())
			{
				Debug.Log("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] The visual quality setting is not the same as app. Set visual quality according to setting " + ((VisualQuality)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality));
				QualityUtils.SetVisualQuality((VisualQuality)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality);
			}

			if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
			{
				NoneVRPlayerUtils.SetTargetFrameRateForViewerMode(QualityUtils.GetCurrentVisualQuality());

				// Validate viewer power save values in cache after update used-to-be options
				int optionIndex = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerPowerSavePeriod;
				if (optionIndex != 99999 && optionIndex != 60 && optionIndex != 300 && optionIndex != 600)
				{
					VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerPowerSavePeriod = 99999;
					Debug.Log("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] Detect unexpected value for power save, force reset to default value.");
					needSaveDataToServer = true;
				}
			}

			if (!LanguageUtils.IsLanguageSupported(VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage)) {
				var defaultLang = "en-US";
				LanguageUtils.GetDefaultLanguage(ref defaultLang);
				VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
					.preferedLanguage = defaultLang;
				needSaveDataToServer = true;
			}

			//Change Language
			isChangeLanguageComplete = false;
			LanguageManager.Instance.ChangeLanguageAsync(
				VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
					.preferedLanguage,
				OnChangeLanguageComplete);

			while (isChangeLanguageComplete == false) {
				yield return null;
			}

			Debug.Log("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] Change language by personal data complete.");
			EventBus.TriggerEvent(
				new LanguageChangeEvent(
					VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
						.preferedLanguage));

			if (!VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
				    .whiteboardHighSensitivity) {
				VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
					.whiteboardHighSensitivity = true;
				needSaveDataToServer = true;
			}

			// v0.59.0 update of caption language params
			if (!LanguageUtils.IsCaptionLanguageSupported(VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionLanguage)) {
				Debug.Log("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] Not support caption language [" + VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionLanguage + "]. Reset caption language to default.");
				VRMeetingDataManager.instance.PersonalSavedData.TotalData.ResetByCurrentData(VRMeetingDataManager.instance.PersonalSavedData.CurrentData);
				needSaveDataToServer = true;
			}

			if (String.IsNullOrEmpty(VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedSpeakingLanguage)) {
				VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedSpeakingLanguage = "Auto Detect";
				needSaveDataToServer = true;
			}

			if (String.IsNullOrEmpty(VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage)) {
				VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage;
			}

			if (!LanguageUtils.IsCaptionLanguageSupported(VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage)) {
				Debug.Log("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] Not support meeting minute language [" + VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage + "]. Reset meeting minute language to default.");
				VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage = "en-US";
				needSaveDataToServer = true;
			}
			if (needSaveDataToServer) {
                Debug.LogError("[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] Save updated data to server");
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
			}
			
			var savedUserName =
				VRMeetingDataManager.instance.PersonalSavedData.CurrentData.personalData
					.userName;
			if (!String.IsNullOrEmpty(savedUserName)) {
				VRMeetingDataManager.instance.UsersData.Me.Profile.Name = savedUserName;
			}

			if (!VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage) {

				Debug.Log(
					"[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] FTUE start.");

				EventBus.TriggerEvent(new FTUEStartEvent());

				AndroidIntentUtils.SendStopTransitionIntent();
			}

			if (AppFlowUtils.IsUserFirstTimeLaunch) {
				AppFlowUtils.IsUserFirstTimeLaunch = !AppFlowUtils.IsSecondTimeUser();
			}

			DownloadSelfAvatarProfileFromServer();

            CheckStaySignin();

		}

		private void OnChangeLanguageComplete() {
			isChangeLanguageComplete = true;
		}
		private void CheckStaySignin() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckStaySignin]");
			bool bStaySignin = false;
			eLoginType loginType = SocialManager.instance.GetLoggedType();
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckStaySignin]: " + loginType);
			if (loginType != eLoginType.bySSO) {
				string saveStaySignin = PlayerPrefs.GetString("UserStaySignin");
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckStaySignin]: Checked stay signin PlayerPrefs: " + saveStaySignin);
				if (saveStaySignin == "true") {
					bStaySignin = true;
				}
			} else {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckStaySignin]: SSO login, don't ask stay sign in");
				SocialManager.instance.ForceSaveSigninDataToLocal();
				bStaySignin = true;
			}

			if (!bStaySignin) {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckStaySignin]: Show Asking StaySignin Dialogue");
				EventBus.TriggerEvent(new ShowAskingStaySigninDialogueEvent());
			} else {
				this.isStaySigninChecked = true;
				StartCoroutine(ReadyToCheckLegal());
			}
		}
		private void OnStaySigninCompleteEvent(StaySigninCompleteEvent evt) {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnStaySigninCompleteEvent]");
			this.isStaySigninChecked = true;
			StartCoroutine(ReadyToCheckLegal());
		}
		private IEnumerator ReadyToCheckLegal() {
			while (!this.isRetriveAppUsageTracking || !this.isRetriveAppUsageSetting) {
				yield return null;
			}
			this.CheckViverseLegal();
		}

		private void CheckViverseLegal() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckViverseLegal]");
			VRMeetingLegalInfoManager.instance.viverseLegalConfirmCallback += this.OnCheckViverseLegal;
			var bAgree = VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation;
			this.loginMenuPos = VRMeetingUserLoginManager.instance.GetLoginMenuPos();
			if (!bAgree) {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckViverseLegal]: Show Legal Agreement Dialogue");
				EventBus.TriggerEvent(new ShowLegalMenuEvent());
				VRMeetingLegalInfoManager.instance.OpenViverseLegalDialogue();
				VRMeetingUserLoginManager.instance.SetLoginMenuPos(new Vector3(1000, 1000, 1000));
				VRMeeting2DMenuManager.instance.SetViewerCommonLoginAccountVisible(false);
			} else {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckViverseLegal]: Has Agreed");
				this.OnCheckViverseLegal(true);
            }
        }
		private void OnCheckViverseLegal(bool bAgree) {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnCheckViverseLegal]");
			VRMeetingLegalInfoManager.instance.viverseLegalConfirmCallback -= this.OnCheckViverseLegal;
			VRMeetingLegalInfoManager.instance.CloseLegalMenu();
			if (bAgree) {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnCheckViverseLegal]: Agree");
				this.isLegalAgreementChecked = true;
				if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation) {
					Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnCheckViverseLegal]: Save Agree");
					VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation = true;
					VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
				}
				CheckToShowAppUsageTrackingAgreement();
				return;
			} else {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnCheckViverseHomeLegal]: DisAgree");
				VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = DoAppllicationQuit;
				VRMeetingUserLoginManager.instance.LogoutUser();
			}
		}

		private void RetriveApplicationUsageTracking() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[RetriveApplicationUsageTracking]");
			VRMeetingDataManager.instance.UsersData.Me
				.HasSetApplicationUsageTracking = false;

			// Get User Data Collect Status
			ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetMe((vfbUserInfos) =>
			{
				if (vfbUserInfos != null && vfbUserInfos.userinfos != null)
				{
					Debug.Log($"[VRMeetingLoadPersonalResourceState]:[RetriveApplicationUsageTracking]: GetMe : " + vfbUserInfos.userinfos.agree_legal);
					VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking = vfbUserInfos.userinfos.agree_legal;
				}
				else
				{
					Debug.LogError($"[VRMeetingLoadPersonalResourceState]:[RetriveApplicationUsageTracking]: GetMe : Response is null");
				}

				this.isRetriveAppUsageTracking = true;
				this.RetriveAppUsageSetting();
			}, (errorRes) =>
			{
				Debug.LogError($"[VRMeetingLoadPersonalResourceState]:[RetriveApplicationUsageTracking]: GetMe : Error : " + errorRes.Msg + " " + errorRes.Code);

				this.isRetriveAppUsageTracking = true;
				this.RetriveAppUsageSetting();
			}, false);
		}

		private void RetriveAppUsageSetting() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[RetriveAppUsageSetting]");
			VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 0;
			ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserDataCollect((usersDataCollectSetting) =>
			{
				if (usersDataCollectSetting != null && usersDataCollectSetting.Length > 0)
				{
					Debug.Log($"[VRMeetingLoadPersonalResourceState]:[RetriveAppUsageSetting]: To get setting");

					foreach (var tmpUserDataCollectSetting in usersDataCollectSetting)
					{
						if (tmpUserDataCollectSetting != null)
						{
							if (tmpUserDataCollectSetting.type == "application_usage_tracking")
							{
								Debug.Log($"[VRMeetingLoadPersonalResourceState]:[RetriveAppUsageSetting]: User agrees data collection: {tmpUserDataCollectSetting.toggle}");
								VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = tmpUserDataCollectSetting.toggle;
								break;
							}
						}
					}
				}
				else
				{
					Debug.LogError($"[VRMeetingLoadPersonalResourceState]:[RetriveAppUsageSetting]: Response is null");
				}

				this.isRetriveAppUsageSetting = true;

			}, (inErr) =>
			{
				Debug.LogError($"[VRMeetingLoadPersonalResourceState]:[RetriveAppUsageSetting]: err : " + inErr.Msg);
				VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = 0;
				this.isRetriveAppUsageSetting = true;
			});
		}

		private void CheckToShowAppUsageTrackingAgreement() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckToShowAppUsageTrackingAgreement]");
			if (!VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking) {
				Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckToShowAppUsageTrackingAgreement]: Show usage tracking agreement");
				VRMeetingLegalInfoManager.instance.viverseUsageTrackingConfirmCallback += this.OnCheckViverseUsageTracking;
				VRMeetingLegalInfoManager.instance.OpenViverseAppUsageTrackingAgreementDialogue();
				
				VRMeeting2DMenuManager.instance.SetViewerCommonLoginAccountVisible(false);
				
				EventBus.TriggerEvent(new ShowAppUsageTrackingMenuEvent());
				return;
			}

			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[CheckToShowAppUsageTrackingAgreement]: No need to show usage tracking agreement, go to next state");
			VRMeetingUserLoginManager.instance.SetLoginMenuPos(this.loginMenuPos);
			if (VRMeetingUserLoginManager.instance.IsLoginMenuVisible())
			{
				VRMeeting2DMenuManager.instance.SetViewerCommonLoginAccountVisible(true);
			}
			
			this.isUsageTrackingAgreementChecked = true;
			this.GotoNextState();
		}

		private void OnCheckViverseUsageTracking(bool bAgree) {
			Debug.Log($"[VRMeetingLoadPersonalResourceState]:[OnCheckViverseUsageTracking]: " + bAgree);
			VRMeetingUserLoginManager.instance.SetLoginMenuPos(this.loginMenuPos);
			if (VRMeetingUserLoginManager.instance.IsLoginMenuVisible())
			{
				VRMeeting2DMenuManager.instance.SetViewerCommonLoginAccountVisible(true);
			}

			VRMeetingLegalInfoManager.instance.viverseUsageTrackingConfirmCallback -= this.OnCheckViverseUsageTracking;
			this.isUsageTrackingAgreementChecked = true;
			this.GotoNextState();
		}

		private void CheckLegalAgreement() {
			var bAgree = VRMeetingDataManager.instance.PersonalSavedData.TotalData
				.AgreeLegalInformation;
			Debug.LogFormat(
				"[VRMeetingLoadPersonalResourceState:OnLoadPersonalData] AgreeLegalInformation:{0}",
				bAgree);
			if (ExtendArgumentUtils.BHasFastPassTicket) {
				// Skip legal confirm menu if fast pass ticket
				this.OnLegalConfirm(true);
				return;
			}

			//Open Legal menu and bind callback
			VRMeetingLegalInfoManager.instance.LegalConfirmCallback += OnLegalConfirm;
			VRMeetingLegalInfoManager.instance.CheckLegalMenuAgreed(bAgree);
			if (!bAgree) {
				if (VRSystem.instance.IsNonVRMode) {
					// Do nothing, legal menu object already in front of 2D camera
				}
				else {
					GameObject legalMenu =
						VRMeetingLegalInfoManager.instance.LegalMenuObj;
					float distanceScale = Mathf.Abs(legalMenu.transform.position.z);
					MenuUtil.MoveInFrontOfPlayer(legalMenu.transform, distanceScale);
				}
			}
		}

		private void OnLegalConfirm(bool value) {
			VRMeetingLegalInfoManager.instance.LegalConfirmCallback -= this.OnLegalConfirm;

			var needSave = VRMeetingDataManager.instance.PersonalSavedData.TotalData
				               .AgreeLegalInformation != value;

			VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation =
				value;
			if (needSave) {
				VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
			}

			if (value) {
				isLegalAgreementChecked = true;
				GotoNextState();
			}
			else {
				VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = DoAppllicationQuit;
				VRMeetingUserLoginManager.instance.LogoutUser();
			}
		}

		private void DoAppllicationQuit() {
			VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = null;

			Application.Quit();
		}

		private void OpenVersionValidationMenu(string message) {
			GameObject confirmMessageMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance
				.InitPrefab.DynamicBoardCategory.commonMsgBoard);
			confirmMessageMenu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
			confirmMessageMenu.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
			confirmMessageMenu.transform.localScale = Vector3.one * 5;
			NewLobbyCommonDailogController commonDailogController =
				confirmMessageMenu.GetComponent<NewLobbyCommonDailogController>();

			commonDailogController.Open(() => {
				commonDailogController.InitCommonDialog(
					"STRING_MessageMenu_Title", "Title",
					message, message,
					"STRING_BtnHint_Confirm", "Confirm",
					"", "",
					() => {
						SocialManager.instance.AccountSignOut(false);
						commonDailogController.Close();
						EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
						VRMeetingErrorHandlingManager.instance.StopApplication();
					}
				);
			});

			EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
				this.UpdateText("STRING_MessageMenu_Title", "Title"),
				this.UpdateText(message, message),
				message,
				CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
				CommonMessageDlgCanvasController.DlgGoal.None,
				VRMeetingDialogManager.DialogType.Confirm,
				"STRING_BtnHint_Confirm",
				"STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel")
			);
		}

		private string UpdateText(string key, string defaultText)
		{
			var resultStr = LanguageManager.Instance.GetTextValue(key);
			if (string.IsNullOrEmpty(resultStr))
			{
				return defaultText;
			}
			return resultStr;
		}

		private void CheckVersionValidation() {
			if (VRMeetingVersionControlManager.instance.IsServerVersionValid) {
				this.OnCheckVersionSuccess();
			}
			else {
				if (PDSSettingsUtils.GetAlwaysAskVersionCheck() && false == ExtendArgumentUtils.BHasFastPassTicket)
				{
					EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion,
						VersionCheckOverlayDisplayMethod.Open, VersionCheckOverlayTarget.All));

					OpenVersionValidationMenu();
				}
                else
                {
					this.OnCheckVersionSuccess();
				}
			}
		}

		private void OnCheckVersionSuccess() {
			CheckLegalAgreement();
		}

		private void OnCheckVersionFailed() {
			Debug.LogError(
				$"[VRMeetingCheckAndWaitTellemexState:OnCheckVersionFailed] Version check fail!");
			OpenVersionValidationMenu("STRING_Web_Request_Error_Invalid_Version");
		}

		private void OpenVersionValidationMenu() {
#if !(UNITY_IOS || UNITY_ANDROID)
			NewLobbyVersionCheckDialogController commonDailogController = null;

			if (commonDailogController == null) {
				GameObject confirmMessageMenu =
					GameObject.Instantiate(VRMeetingPrefabManager.instance
						.NewLobbyMenuPrefabsCategory.versionCheckBoard);
				confirmMessageMenu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
				confirmMessageMenu.transform.localEulerAngles =
					UiGlobal.LobbyCommonMenuEulerAngle;
				confirmMessageMenu.transform.localScale = Vector3.one * 5;
				commonDailogController =
					confirmMessageMenu.GetComponent<NewLobbyVersionCheckDialogController>();
			}

			if (!NewLobbyUtils.IsAIOHeadsetDevice()) {
				commonDailogController.InitCommonDialog(
					this.UpdateText("STRING_MessageMenu_VersionCheck_Title_NonBlock", "New update available"),
					this.UpdateText("STRING_MessageMenu_VersionCheck_Content_NonBlock_VR", "VR Content"),

					this.UpdateText("STRING_Viewer_VersionCheck_Link1_VR", "Open Sync website on desktop"),
					this.UpdateText("STRING_MessageMenu_Btn_OK", "OK"),
					null,

					this.UpdateText("STRING_MessageMenu_VersionCheck_NonBlock_CheckBox", "Don't show again la."),
					this.OnConfirmBtnClicked,
					null, null
				);
			}
			else {
				commonDailogController.InitCommonDialog(
					this.UpdateText("STRING_MessageMenu_VersionCheck_Title_NonBlock", "New update available"),
					this.UpdateText("STRING_MessageMenu_VersionCheck_Content_NonBlock_VR", "VR Content"),
					null,
					this.UpdateText("STRING_MessageMenu_Btn_OK", "OK"),
					null,
					this.UpdateText("STRING_MessageMenu_VersionCheck_NonBlock_CheckBox", "Don't show again la."),
					this.OnConfirmBtnClicked,
					null, null);
			}
#endif
		}

		private void OnConfirmBtnClicked(bool dontShowAgain) {
			PDSSettingsUtils.SaveAlwaysAskVersionCheck(!dontShowAgain, true);

			EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(VersionCheckOverlayDisplayType.ServerVersion,
				VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
		}

		private void OnVersionCheckUIClickedEvent(NewLobbyVersionCheckEvent theEvent) {
			if (theEvent.overlayDisplayMethod == VersionCheckOverlayDisplayMethod.Close) {
				OnCheckVersionSuccess();
			}
		}

		private void OnGetServerVersionFailed(string serverMsg) {
			Debug.LogFormat(
				"[VRMeetingCheckAndWaitTellemexState:OnGetServerVersionFailed] {0}",
				serverMsg);
			if ("unknown error" == serverMsg.ToLower()) {
				OpenVersionValidationMenu("STRING_FTUE_LoginMenuErr_UnknownError");
			}
			else if (serverMsg.ToLower().Contains("400 bad request")) {
				Debug.LogError(
					$"[VRMeetingCheckAndWaitTellemexState:OnGetServerVersionFailed] The token is invalid");
				OpenVersionValidationMenu("STRING_ErrorHandling_UserLogin_InvalidAuthToken");
			}
			else {
				OpenVersionValidationMenu(serverMsg);
			}
		}

		private void DownloadSelfAvatarProfileFromServer()
        {
            Debug.Log("[VRMeetingLoadPersonalResourceState::RequestSelfAvatarDataFromServer] Start requesting self avatar profile.");

            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(OnDownloadAvatarProfileSucceeded, OnDownloadAvatarProfileFailed);
        }

        private void OnDownloadAvatarProfileSucceeded()
        {
            Debug.Log($"[VRMeetingLoadPersonalResourceState::OnDownloadAvatarProfileSucceeded] Get avatar data list succeeded.");
            this.isGetAvatarProfile = true;

            GotoNextState();
        }

        private void OnDownloadAvatarProfileFailed(string errorString)
        {
            Debug.LogError($"[VRMeetingLoadPersonalResourceState::OnDownloadAvatarProfileFailed] Error: {errorString}");

            // Proceed to next state even fail.
            this.isGetAvatarProfile = true;

            GotoNextState();
        }

		private void OpenUserPaidInfoWarningMenu() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState::OpenUserPaidInfoWarningMenu]");

			GameObject confirmMessageMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmMessageMenuPrefab);
			confirmMessageMenu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
			confirmMessageMenu.transform.localEulerAngles =
				UiGlobal.LobbyCommonMenuEulerAngle;
			confirmMessageMenu.SetActive(true);

			CommonConfirmMessageMenuController menuController =
				confirmMessageMenu.GetComponent<CommonConfirmMessageMenuController>();
			menuController.SetTitle("STRING_ErrorHandling_UserLogin_Title_NoUserPaidInfo");
			menuController.SetMessage("STRING_ErrorHandling_UserLogin_NoUserPaidInfo");
			menuController.SetConfirmButtonText("STRING_MessageMenu_Btn_Exit");
			menuController.SetConfirmedCallback(() => {
				menuController.Close();
				VRMeetingErrorHandlingManager.instance.StopApplication();
			});
			menuController.Open();
		}

		private void OpenJoinWithViewerModeMenu() {
			Debug.Log($"[VRMeetingLoadPersonalResourceState::OpenJoinWithViewerModeMenu]");

			GameObject confirmMessageMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance
				.CommonPrefab.MenuPrefabsCategory.confirmMessageMenuPrefab);
			confirmMessageMenu.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
			confirmMessageMenu.transform.localEulerAngles =
				UiGlobal.LobbyCommonMenuEulerAngle;
			confirmMessageMenu.SetActive(true);

			CommonConfirmMessageMenuController menuController =
				confirmMessageMenu.GetComponent<CommonConfirmMessageMenuController>();
			menuController.SetTitle("STRING_Business_Menu_Title_JoinWithViewerMode");
			menuController.SetMessage("STRING_Business_Menu_Content_JoinWithViewerMode");
			menuController.SetConfirmButtonText("STRING_MessageMenu_Btn_Exit");
			menuController.SetConfirmedCallback(() => {
				menuController.Close();
				VRMeetingErrorHandlingManager.instance.StopApplication();
			});
			menuController.Open();
		}

		private void CheckCommunityServiceLegal()
        {
			Debug.Log($"[VRMeetingLoadPersonalResourceState::CheckCommunityServiceLegal]");
			VRMeetingAddressBookDataManager.instance.GetIsUserAgreeUseCommunityService(() => {
				Debug.Log($"[VRMeetingLoadPersonalResourceState::CheckCommunityServiceLegal::OnCompleted]");
				if (VRMeetingAddressBookDataManager.instance.IsUserInSupportedCommunityServiceRegion) {
                    VRMeetingAddressBookDataManager.instance.RetrieveCurrentUser();
                } else {
                    Debug.Log($"[VRMeetingLoadPersonalResourceState::CheckCommunityServiceLegal::OnCompleted] Get Viverse World name due to user does not agree to use community service.");
                    VRMeetingUserLoginManager.instance.GetViverseWorldUserName();
                }
                this.isCheckCommunityServiceLegal = true;
				this.GotoNextState();
			});
		}

		private void CheckBusinessCommunityServiceLegal()
        {
			Debug.Log($"[VRMeetingLoadPersonalResourceState::CheckBusinessCommunityServiceLegal]");
			VRMeetingVFBCommunityManager.instance.GetIsUserAgreeUseCommunityService(() => {
				Debug.Log($"[VRMeetingLoadPersonalResourceState::CheckBusinessCommunityServiceLegal::OnCompleted]");
                
                if (VRMeetingVFBCommunityManager.instance.IsUserInSupportedCommunityServiceRegion) {
                    VRMeetingVFBCommunityManager.instance.RetrieveCurrentUser();
                }

                this.isCheckBusinessCommunityServiceLegal = true;
				this.GotoNextState();
			});
		}

		private System.Collections.IEnumerator DelayQuitApplication(float timer) {
            Debug.Log($"[VRMeetingLoadPersonalResourceState::DelayQuitApplication] Start");

            yield return new WaitForSeconds(timer);

            Debug.Log($"[VRMeetingLoadPersonalResourceState::DelayQuitApplication] Time-up");

            VRMeetingErrorHandlingManager.instance.StopApplication();
        }

		private void GotoNextState() {
            if (!this.isGetAvatarProfile || !this.isGetUserPaidType || !this.isLegalAgreementChecked || !this.isCheckCommunityServiceLegal || !this.isStaySigninChecked || !this.isRetriveAppUsageTracking || !this.isRetriveAppUsageSetting || !this.isUsageTrackingAgreementChecked || !this.isCheckBusinessCommunityServiceLegal) {
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isGetAvatarProfile = {isGetAvatarProfile}");
                Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isGetUserPaidType = {isGetUserPaidType}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isLegalAgreementChecked = {isLegalAgreementChecked}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isUsageTrackingAgreementChecked = {isUsageTrackingAgreementChecked}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isCheckCommunityServiceLegal = {isCheckCommunityServiceLegal}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isCheckBusinessCommunityServiceLegal = {isCheckBusinessCommunityServiceLegal}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isStaySigninChecked = {isStaySigninChecked}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isRetriveAppUsageTracking = {isRetriveAppUsageTracking}");
				Debug.Log($"[VRMeetingLoadPersonalResourceState::GotoNextState] isRetriveAppUsageSetting = {isRetriveAppUsageSetting}");
				return;
			}

			VRMeetingVersionControlManager.instance.GetViverseVersion();

            EventBus.TriggerEvent(new UserLoadPersonalDataCompleteEvent());
			EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.CheckAndWaitTellemexState));
		}
	}
}
