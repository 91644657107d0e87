using AOT;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.SavedData;
using VRMeeting.Events.UI;
using Tellemex;
#if UNITY_EDITOR
using VRMeeting.Events;
using VRMeeting.InWorldObject;
using VRMeeting.AvatarSystem;
using VRMeeting.Systems.Extension;
using VRMeeting.Utils;
using System.Collections;
#endif
using VRMeeting.Systems.VRMeetingCrashLog;
using System.Collections.Generic;
using HmdTypeEnum = CommonComponent.HmdManager.HmdTypeEnum;

namespace VRMeeting
{
    public class VRMeeting2DMenuManager : MonoBehaviour
    {
        private static VRMeeting2DMenuManager vRMeeting2DMenuManager;
        public static VRMeeting2DMenuManager instance
        {
            get
            {
                if (!vRMeeting2DMenuManager)
                {
                    vRMeeting2DMenuManager = FindObjectOfType(typeof(VRMeeting2DMenuManager)) as VRMeeting2DMenuManager;
                    if (!vRMeeting2DMenuManager)
                    {
                        Debug.LogWarning("[VRMeeting2DMenuManager] There need to be one active VRMeeting2DMenuManager script on a GameObject in your scene.");
                    }
                }

                return vRMeeting2DMenuManager;
            }
        }

        public static bool IsOpen
        {
            get
            {
                return isOpen;
            }
        }

        private static bool isOpen = false;
        private static ViewerModeUiPlatform uiPlatform = ViewerModeUiPlatform.NotDefine;
        private static ViewerModeUiOrientation uiOrientation = ViewerModeUiOrientation.Unknown;
        public static ViewerModeUiPlatform UiPlatform
        {
            get
            {
                if (uiPlatform == ViewerModeUiPlatform.NotDefine)
                {
                    uiPlatform = UpdateCurrentUiPlatform();
                }

                return uiPlatform;
            }
        }

        private static ViewerModeUiPlatform UpdateCurrentUiPlatform()
        {
            return ViewerModeUiPlatform.PC;
        }

        public static ViewerModeUiOrientation UiOrientation
        {
            get
            {
                return uiOrientation;
            }
        }

        Vector3 menu2DPosition = new Vector3(0, -10000, 0);
        private DesktopViewer2DMenuController desktopViewer2DMenuController;
        System.Collections.IEnumerator checkDesktopViewerInputToggleCoroutine;
        private GameObject nowUICanvas;
        System.Collections.IEnumerator handleStateToChangeEventsCoroutine;

        float defaultWidthRatio = 16;
        float defaultHeightRatio = 10;
        float smallRatio = 0.8f;
        float defaultWindowRatio = 0;
        int minWidnowWidth = 640;
        int minWidnowHeight = 400;
        readonly WaitForSeconds checkUiWaitSeconds = new WaitForSeconds(0.2f);
        private bool isLoginSocialMsgMenuOpened = false;
        private bool isSocialMsgMenuOpenedOnce = false;
        private bool isLoginSocialComplete = false;
        private bool isEnableViewerDebug = false;
        bool Keep2DMenuState = true;
        bool EnableHotKeyToggle = true;
        bool isShowRoomLoginUIOnVR = false;

        public void CreateDesktopViewer2DMenu()
        {
            GameObject desktopViewer2DMenu = GameObject.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.MenuPrefabsCategory.desktopViewer2DMenu, menu2DPosition, Quaternion.identity, transform);
            desktopViewer2DMenuController = desktopViewer2DMenu.GetComponent<DesktopViewer2DMenuController>();

            if (checkDesktopViewerInputToggleCoroutine != null)
                StopCoroutine(checkDesktopViewerInputToggleCoroutine);
            checkDesktopViewerInputToggleCoroutine = CheckDesktopViewerInputToggle();
            StartCoroutine(checkDesktopViewerInputToggleCoroutine);

            PersonalSavedDataHandler personalSavedData = VRMeetingDataManager.instance.PersonalSavedData;
            personalSavedData.LoadDataCallback += OnLoadPersonalData;
        }

        public void ShowCenterLogo(bool bShow)
        {
            desktopViewer2DMenuController.ShowCenterLogo(bShow);
        }

        public bool IsCenterLogoVisible()
        {
            if (!(desktopViewer2DMenuController != null)) return false;
            return desktopViewer2DMenuController.IsCenterLogoVisible();
        }

        public void SetMsgTextEmpty(bool isEmpty)
        {
            desktopViewer2DMenuController.SetMsgTextEmpty(isEmpty);
        }

        private void Awake()
        {
            defaultWindowRatio = defaultWidthRatio / defaultHeightRatio;

            WindowSizeUtil.Set(minWidnowWidth, minWidnowHeight);
            SetWindowSizeAndPosByDefault();


            // 螢幕解析度檢查
            StartCoroutine(CheckScreenResolutionChange());
        }

        private void OnEnable()
        {
            // check debug flag
            if (ExtendArgumentUtils.IsContainArgument(ExtendArgument.ViewerDebug))
            {
                Debug.Log($"[VRMeeting2DMenuManager::OnEnable] Detect debug flag, enable viewer debug mode.");
                isEnableViewerDebug = true;
            }

            CreateDesktopViewer2DMenu();

            EnableHotKeyToggle = false;

            EventBus.StartListeningEvent<VRMeeting.Events.AppEvents.GoingToEnterAppStateEvent>(OnGoingToEnterAppStateEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.AppEvents.ExitedAppStateEvent>(OnExitedAppStateEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.UI.LoginSocialMsgMenuOpenEvent>(OnLoginSocialMsgMenuOpen);
            EventBus.StartListeningEvent<VRMeeting.Events.UI.LoginSocialCompleteEvent>(OnLoginSocialComplete);
            EventBus.StartListeningEvent<ViewerModeCanvasDisplayEvent>(OnViewerModeCanvasDisplayEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.AppEvents.GoingToEnterAppStateEvent>(OnGoingToEnterAppStateEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.AppEvents.ExitedAppStateEvent>(OnExitedAppStateEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.LoginSocialMsgMenuOpenEvent>(OnLoginSocialMsgMenuOpen);
            EventBus.StopListeningEvent<VRMeeting.Events.UI.LoginSocialCompleteEvent>(OnLoginSocialComplete);
            EventBus.StopListeningEvent<ViewerModeCanvasDisplayEvent>(OnViewerModeCanvasDisplayEvent);

            if (checkDesktopViewerInputToggleCoroutine != null)
            {
                StopCoroutine(checkDesktopViewerInputToggleCoroutine);
                checkDesktopViewerInputToggleCoroutine = null;
            }

            if (nowUICanvas != null)
            {
                Destroy(nowUICanvas);
                nowUICanvas = null;
            }

            SetWindowSizeAndPosByDefault();
            Debug.Log("WindowSizeUtil.Reset() before");
            WindowSizeUtil.Reset();
            Debug.Log("WindowSizeUtil.Reset() end");
        }

        private void OnViewerModeCanvasDisplayEvent(ViewerModeCanvasDisplayEvent inEvent)
        {
            if (nowUICanvas != null)
            {
                ViewerModeCanvasController temp = nowUICanvas.GetComponent<ViewerModeCanvasController>();
                if (temp != null && temp.uiId == inEvent.uiId)
                {
                    temp.SetUiRootActive(inEvent.isShow);
                    desktopViewer2DMenuController.ShowCenterLogo(!inEvent.isShow);
                }
            }
        }

        private void SetWindowSizeAndPosByDefault()
        {
            float nowWidth = Screen.currentResolution.width;
            float nowHeight = Screen.currentResolution.height;
            float smWidth = Screen.currentResolution.width / defaultWidthRatio;
            float smHeight = Screen.currentResolution.height / defaultHeightRatio;

            if (smWidth > smHeight)
            {
                nowHeight = nowHeight * smallRatio;
                nowWidth = nowHeight * defaultWindowRatio;
            }
            else
            {
                nowWidth = nowWidth * smallRatio;
                nowHeight = nowWidth / defaultWindowRatio;
            }

            Debug.Log("[VRMeeting2DMenuManager::SetWindowSizeAndPosByDefault] set windows size:" + nowWidth + "x" + nowHeight);
            float x = (Screen.currentResolution.width - (int)nowWidth) / 2;
            float y = (Screen.currentResolution.height - (int)nowHeight) / 2;

            WindowSizeUtil.SetPosition((int)x, (int)y, (int)nowWidth, (int)nowHeight);
        }

        private void OnGoingToEnterAppStateEvent(VRMeeting.Events.AppEvents.GoingToEnterAppStateEvent eventArg)
        {
            // 進入虛擬實境之前視窗紀錄狀態
            if (!VRSystem.instance.IsNonVRMode && eventArg.stateToEnter == (int)VRMeetingStateEnum.OnlineRoomState)
                Keep2DMenuState = desktopViewer2DMenuController.gameObject.activeSelf;

            VRMeetingStateEnum nowStateInVR = (VRMeetingStateEnum)eventArg.stateToEnter;
            // 房間登入畫面在 VR 模式直接開啟
            if (IsShowRoomLoginUIOnVR(nowStateInVR))
            {
                instance.SetMsgTextEmpty(true);
                desktopViewer2DMenuController.ShowCenterLogo(false);
            }
            else if (SetNonVRUIFlowForLoginUIOpened(nowStateInVR))
            {
                instance.SetMsgTextEmpty(true);
                desktopViewer2DMenuController.ShowCenterLogo(false);
            }
            else
            {
                if (nowUICanvas != null)
                {
                    Destroy(nowUICanvas);
                    nowUICanvas = null;
                }
                CheckMsgTextByStatus((VRMeetingStateEnum)eventArg.stateToEnter);
                LoadCanvasByStatus((VRMeetingStateEnum)eventArg.stateToEnter);
                CheckLogoShowHideByStatus((VRMeetingStateEnum)eventArg.stateToEnter);
            }

            if (desktopViewer2DMenuController != null)
            {
                desktopViewer2DMenuController.HandleEnterAppStateEvent(eventArg.stateToEnter);
            }

        }

        private void OnExitedAppStateEvent(ExitedAppStateEvent theEvent)
        {
            if (desktopViewer2DMenuController != null)
            {
                desktopViewer2DMenuController.HandleExitAppStateEvent(theEvent.stateJustExited);
            }
        }

        private bool SetNonVRUIFlowForLoginUIOpened(VRMeetingStateEnum stateEnum)
        {
            if (!VRSystem.instance.IsNonVRMode) return false;
            if (!isSocialMsgMenuOpenedOnce) return false;
            if (stateEnum == VRMeetingStateEnum.LoadPersonalResourceState)
            {
                return true;
            }
            else if (stateEnum == VRMeetingStateEnum.LoadLogoSceneState
                || stateEnum == VRMeetingStateEnum.LogoState
                || stateEnum == VRMeetingStateEnum.LoadLobbySceneState
                || stateEnum == VRMeetingStateEnum.CheckFacialTrackingState
                || stateEnum == VRMeetingStateEnum.WaitVrState
                )
            {

                if (!LoadPersonalResourceStateCanvasController.IsUIShow)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnLoadPersonalData(bool value)
        {
            Debug.Log($"[VRMeeting2DMenuManager::OnLoadPersonalData] value{value}");

            // 如果目前狀態不是 LoadPersonalResourceState 則直接中斷
            if (!VRSystem.instance.IsNonVRMode) return;
            if (VRMeetingStateManager.instance.GetCurStateId() != (int)VRMeetingStateEnum.LoadPersonalResourceState)
            {
                Debug.Log($"[VRMeeting2DMenuManager::OnLoadPersonalData] CurStateId is not LoadPersonalResourceState");
                return;
            }

            if (nowUICanvas != null && nowUICanvas.GetComponent<LoadPersonalResourceStateCanvasController>())
            {
                Debug.Log($"[VRMeeting2DMenuManager::OnLoadPersonalData] already exist the LoadPersonalResourceState");
                return;
            }

            if (nowUICanvas != null)
            {
                Destroy(nowUICanvas);
                nowUICanvas = null;
            }
            CheckMsgTextByStatus(VRMeetingStateEnum.LoadPersonalResourceState);
            LoadCanvasByStatus(VRMeetingStateEnum.LoadPersonalResourceState);
            CheckLogoShowHideByStatus(VRMeetingStateEnum.LoadPersonalResourceState);
        }

        private bool IsShowRoomLoginUIOnVR(VRMeetingStateEnum nowState)
        {
            GameObject tempPrefab;
            if (VRSystem.instance.IsNonVRMode) return false;
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.success)
            {
                Debug.Log($"[VRMeeting2DMenuManager::IsShowRoomLoginUIOnVR] CurrentFileRoomData success set false");
                return false;
            }
            if (nowState == VRMeetingStateEnum.LoadLobbySceneState)
            {
                // Load prefab
                if (nowUICanvas != null)
                {
                    Destroy(nowUICanvas);
                    nowUICanvas = null;
                }
                tempPrefab = GetCanvaspPrefabByStatus(VRMeetingStateEnum.WaitLoginState);
                if (tempPrefab != null)
                {
                    nowUICanvas = Instantiate(tempPrefab, desktopViewer2DMenuController.transform);
                    if (nowUICanvas.GetComponent<Canvas>() != null)
                    {
                        nowUICanvas.GetComponent<Canvas>().worldCamera = desktopViewer2DMenuController.UICamera;
                    }
                }
                Debug.Log($"[VRMeeting2DMenuManager::IsShowRoomLoginUIOnVR] LoadPersonalResourceState isShowRoomLoginUIOnVR set true");
                isShowRoomLoginUIOnVR = true;
            }
            else if (nowState >= VRMeetingStateEnum.WaitLoginState
                && nowState != VRMeetingStateEnum.CheckCalibrationDataState
                && nowState != VRMeetingStateEnum.AvatarConfirmState)
            {
                Debug.Log($"[VRMeeting2DMenuManager::IsShowRoomLoginUIOnVR] >= WaitLoginState isShowRoomLoginUIOnVR set false {nowState.ToString()}");
                isShowRoomLoginUIOnVR = false;
            }
            else
            {
                Debug.Log($"[VRMeeting2DMenuManager::IsShowRoomLoginUIOnVR] keep isShowRoomLoginUIOnVR state -- {isShowRoomLoginUIOnVR}");
            }

            return isShowRoomLoginUIOnVR;
        }

        public void ShowLogosByDefault()
        {
            desktopViewer2DMenuController.ShowCenterLogo(true);
        }

        private void LoadCanvasByStatus(VRMeetingStateEnum nowState)
        {
            if (VRSystem.instance.IsNonVRMode ||
                nowState == VRMeetingStateEnum.CheckAndWaitTellemexState ||
                nowState == VRMeetingStateEnum.WaitLoginState ||
                nowState == VRMeetingStateEnum.SelectAccountState ||
                nowState == VRMeetingStateEnum.BootUpScreenState
            )
            {
                Debug.Log($"[VRMeeting2DMenuManager][LoadCanvasByStatus] nowState: {nowState.ToString()}");
                GameObject tempPrefab = GetCanvaspPrefabByStatus(nowState);
                if (tempPrefab != null)
                {
                    nowUICanvas = Instantiate(tempPrefab, desktopViewer2DMenuController.transform);
                    if (nowUICanvas.GetComponent<Canvas>() != null)
                    {
                        nowUICanvas.GetComponent<Canvas>().worldCamera = desktopViewer2DMenuController.UICamera;
                    }
                }

            }
        }

        private GameObject GetCanvaspPrefabByStatus(VRMeetingStateEnum nowState)
        {
            if (nowState == VRMeetingStateEnum.SelectVRNonVRModeState)
            {
                return Resources.Load("UIPrefab/SelectVRNonVRModeStateCanvas") as GameObject;
            }
            else if (nowState == VRMeetingStateEnum.LogoState)
            {
                return Resources.Load("UIPrefab/LogoStateCanvas") as GameObject;
            }
            else if (nowState == VRMeetingStateEnum.CheckAndWaitTellemexState)
            {
                return null;
            }
            else if (nowState == VRMeetingStateEnum.WelcomeState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone || UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/MobileWelcomeStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/WelcomeStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.LoadPersonalResourceState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return Resources.Load("UIPrefab/MobileLoadPersonalResourceStateCanvas") as GameObject;
                }
                else if (UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/IpadLoadPersonalResourceStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/LoadPersonalResourceStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.ReleaseNoteState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return Resources.Load("UIPrefab/MobileReleaseNoteStateCanvas") as GameObject;
                }
                else if (UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/IpadReleaseNoteStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/ReleaseNoteStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.LanguageSelectionState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone || UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/MobileLanguageSelectionStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/LanguageSelectionStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.WaitLoginState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return Resources.Load("UIPrefab/MobileWaitLoginStateCanvas") as GameObject;
                }
                else if (UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/IpadWaitLoginStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/WaitLoginStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.OnlineRoomState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone || UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/MobileOnlineRoomStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/OnlineRoomStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.SelectAccountState)
            {
                return Resources.Load("UIPrefab/SelectAccountStateCanvas") as GameObject;
            }
            else if (nowState == VRMeetingStateEnum.BootUpScreenState)
            {
                return Resources.Load("UIPrefab/BootUpScreenStateCanvas") as GameObject;
            }
            else if (nowState == VRMeetingStateEnum.ViewerAvatarSelectionState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return Resources.Load("UIPrefab/MobileAvatarSelectionStateCanvas") as GameObject;
                }
                else if (UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/IpadAvatarSelectionStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/AvatarSelectionStateCanvas") as GameObject;
                }
            }
            else if (nowState == VRMeetingStateEnum.RTMPersonalOfficeState)
            {
                if (UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return Resources.Load("UIPrefab/MobileRTMPersonalOfficeStateCanvas") as GameObject;
                }
                else if (UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return Resources.Load("UIPrefab/IpadRTMPersonalOfficeStateCanvas") as GameObject;
                }
                else
                {
                    return Resources.Load("UIPrefab/RTMPersonalOfficeStateCanvas") as GameObject;
                }
            }
            else if(nowState == VRMeetingStateEnum.SettingState)
            {
                return Resources.Load("UIPrefab/SettingStateCanvas") as GameObject;
            }
            return null;
        }
        private void CheckLogoShowHideByStatus(VRMeetingStateEnum nowState)
        {
            if (nowState == VRMeetingStateEnum.NewLobbyCheckAvatarAvailableState)
            {
                desktopViewer2DMenuController.ShowCenterLogo(true);
            }
            else if (nowState == VRMeetingStateEnum.NewLobbyAvatarSelectionState || nowState == VRMeetingStateEnum.ViewerAvatarSelectionState)
            {
                if (VRSystem.instance.IsNonVRMode)
                {
                    desktopViewer2DMenuController.ShowCenterLogo(false);
                }
                else
                {
                    desktopViewer2DMenuController.ShowCenterLogo(true);
                }
            }
            else
            {
                if (!VRSystem.instance.IsNonVRMode)
                {
                    if (nowState == VRMeetingStateEnum.WaitLoginState ||
                        nowState == VRMeetingStateEnum.SelectAccountState ||
                        nowState == VRMeetingStateEnum.BootUpScreenState
                       )
                    {
                        desktopViewer2DMenuController.ShowCenterLogo(false);
                    }
                    else
                    {
                        desktopViewer2DMenuController.ShowCenterLogo(true);
                    }
                }
                else
                {
                    desktopViewer2DMenuController.SetMirrorMsgActive(false);
                    if (nowState == VRMeetingStateEnum.ReleaseNoteState ||
                        nowState == VRMeetingStateEnum.SelectVRNonVRModeState ||
                        nowState == VRMeetingStateEnum.WelcomeState ||
                        nowState == VRMeetingStateEnum.LanguageSelectionState ||
                        nowState == VRMeetingStateEnum.WaitLoginState ||
                        nowState == VRMeetingStateEnum.SetupInstructionState ||
                        nowState == VRMeetingStateEnum.AvatarConfirmState ||
                        nowState == VRMeetingStateEnum.SelectAvatarSetupWayState ||
                        nowState == VRMeetingStateEnum.CheckCalibrationDataState ||
                        nowState == VRMeetingStateEnum.AvatarHeadSelectionState ||
                        nowState == VRMeetingStateEnum.AvatarOutfitSelectionState ||
                        nowState == VRMeetingStateEnum.AvatarColorSelectionState ||
                        nowState == VRMeetingStateEnum.SelectAccountState ||
                        nowState == VRMeetingStateEnum.BootUpScreenState
                       )
                    {
                        desktopViewer2DMenuController.ShowCenterLogo(false);
                    }
                    else if (nowState == VRMeetingStateEnum.OnlineRoomState)
                    {
                    }
                    else
                    {
                        desktopViewer2DMenuController.ShowCenterLogo(!isLoginSocialMsgMenuOpened);
                    }
                }
            }
        }

        private void CheckMsgTextByStatus(VRMeetingStateEnum nowState)
        {
            if (nowState == VRMeetingStateEnum.WaitLoginState || nowState == VRMeetingStateEnum.NewLobbyLandingState)
            {
                instance.SetMsgTextEmpty(true);
            }
            else
            {
                instance.SetMsgTextEmpty(false);
            }
        }

        private void OnLoginSocialMsgMenuOpen(VRMeeting.Events.UI.LoginSocialMsgMenuOpenEvent theEvent)
        {
            isLoginSocialMsgMenuOpened = true;
            isSocialMsgMenuOpenedOnce = true;
            isLoginSocialComplete = false;
            EnableHotKeyToggle = false;
            desktopViewer2DMenuController.ShowCenterLogo(!isLoginSocialMsgMenuOpened);

            Open2DMenu();
            SetViewerCommonLoginAccountVisible(true);
        }

        private void OnLoginSocialComplete(VRMeeting.Events.UI.LoginSocialCompleteEvent theEvent)
        {
            isLoginSocialMsgMenuOpened = false;
            isLoginSocialComplete = true;

            if (!VRSystem.instance.IsNonVRMode)
                desktopViewer2DMenuController.ShowCenterLogo(!isLoginSocialMsgMenuOpened);

            if (!Keep2DMenuState)
                Close2DMenu();
            else
                Open2DMenu();

            EnableHotKeyToggle = true;
        }

        public Transform GetNowUGUICanvasTransfrom()
        {
            if (nowUICanvas != null)
            {
                return nowUICanvas.transform;
            }
            return null;
        }

        virtual protected System.Collections.IEnumerator CheckDesktopViewerInputToggle()
        {
            while (true)
            {
                if (EnableHotKeyToggle)
                {
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        HandleViewerDebugFunction();
                    }
                    else
                    {
                        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                        {
                            if (Input.GetKeyDown(KeyCode.M))
                            {
                                ToggleDesktopViewer();
                            }
                        }
                    }
                }

                yield return null;
            }
        }

        void HandleViewerDebugFunction()
        {
            if (!isEnableViewerDebug) return;

            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if (Input.GetKeyDown(KeyCode.M))
                    {
                        ToggleDesktopViewer(true);
                    }
                }
            }
        }

        void Open2DMenu()
        {
            Debug.LogFormat("[VRMeeting2DMenuManager:Open2DMenu] Open 2D Menu");
            if (desktopViewer2DMenuController == null)
            {
                Debug.LogWarningFormat("[VRMeeting2DMenuManager:Open2DMenu] desktopViewer2DMenuController is null");
                return;
            }
            desktopViewer2DMenuController.Open();
            isOpen = true;

            if (VRSystem.instance != null && VRSystem.instance.HmdManager != null)
            {
                VRSystem.instance.HmdManager.IsDesktopMenuDeactive = false;
            }

            EventBus.TriggerEvent(new Open2DMenuEvent());
        }

        void Close2DMenu()
        {
            Debug.LogFormat("[VRMeeting2DMenuManager:Close2DMenu] Close 2D Menu");
            if (desktopViewer2DMenuController == null)
            {
                Debug.LogWarningFormat("[VRMeeting2DMenuManager:Close2DMenu] desktopViewer2DMenuController is null");
                return;
            }
            desktopViewer2DMenuController.Close();
            isOpen = false;

            if (VRSystem.instance != null && VRSystem.instance.HmdManager != null)
            {
                VRSystem.instance.HmdManager.IsDesktopMenuDeactive = true;
            }

            EventBus.TriggerEvent(new Close2DMenuEvent());
        }

        // 是否需要控制雷射光的顯隱
        public void ToggleDesktopViewer(bool isNeedControlLaser = false)
        {
            if (desktopViewer2DMenuController == null)
            {
                Debug.LogError("desktopViewer2DMenuController is null");
                return;
            }

            if (desktopViewer2DMenuController.gameObject.activeSelf)
            {
                Close2DMenu();
            }
            else
            {
                Open2DMenu();
            }

            // 臨時處理，有出 UI 時雷射光要隱藏，ua 沒有開放關閉雷射光的 API，只能用這方法做好隱藏。
            // 但對應的控制 button 要留下方便開關雷射光。
            if (VRSystem.instance.IsNonVRMode)
            {
                if (isNeedControlLaser && VRMeetingControllerLaserPointerManager.instance != null)
                {
                    IInputManager.DisableInput(isOpen);
                    EventBus.TriggerEvent<ViewerModeActiveLaserPointerEvent>(new ViewerModeActiveLaserPointerEvent(!isOpen, Hand.RIGHT));
                    EventBus.TriggerEvent<ViewerModeControlLaserRayVisibleEvent>(new ViewerModeControlLaserRayVisibleEvent(!isOpen));

                    MacOSInputManager target = VRSystem.instance.Input as MacOSInputManager;
                    if (target != null)
                    {
                        target.UpdateAvailableButton(ButtonId.TRIGGER, true);
                        target.UpdateAvailableButton(ButtonId.APPLICATION_MENU, !isOpen);
                        target.UpdateAvailableButton(ButtonId.GRIP, !isOpen);
                        target.UpdateAvailableButton(ButtonId.TOUCH_PAD, true);
                    }
                }
            }
        }

        System.Collections.IEnumerator CheckScreenResolutionChange()
        {
            float oldScreenWidthHeightRatio = (float)Screen.width / Screen.height;
            uiOrientation = CheckCurrentScreenOrientation();
            while (true)
            {
                yield return checkUiWaitSeconds;

                ViewerModeUiOrientation curUiOrientation = CheckCurrentScreenOrientation();
                if (uiOrientation != curUiOrientation)
                {
                    Debug.LogFormat("[VRMeeting2DMenuManager::CheckScreenResolutionChange] Detect Ui Orientation change. Old:{0}, New:{1}", uiOrientation, curUiOrientation);
                    uiOrientation = curUiOrientation;

                    EventBus.TriggerEvent<ViewerModeUiOrientationChangeEvent>(new ViewerModeUiOrientationChangeEvent(uiOrientation));
                }
            }
        }

        private ViewerModeUiOrientation CheckCurrentScreenOrientation()
        {
            float widthHeightRatio = Screen.width / (float)Screen.height;
            if (widthHeightRatio > 1.0f)
            {
                return ViewerModeUiOrientation.Landscape;
            }
            else
            {
                return ViewerModeUiOrientation.Portrait;
            }
        }

        #region Wrapper functions for viewer mode

        public CommonMessageDlgCanvasController GetViewerCommonDialog()
        {
            if (desktopViewer2DMenuController != null)
            {
                return desktopViewer2DMenuController.CurrentCommonMsgDlgController;
            }
            return null;
        }

        public void SetViewerCommonAgendaVisible(bool value)
        {
            if (desktopViewer2DMenuController == null) return;
            desktopViewer2DMenuController.SetViewerCommonAgendaVisible(value);
        }

        public bool IsViewerCommonAgendaVisible()
        {
            if (!(desktopViewer2DMenuController != null)) return false;
            return desktopViewer2DMenuController.IsViewerCommonAgendaVisible();
        }

        public void SetViewerCommonUserProfileVisible(bool value)
        {
            if (desktopViewer2DMenuController == null) return;
            desktopViewer2DMenuController.SetViewerCommonUserProfileVisible(value);
        }

        public bool IsViewerCommonUserProfileVisible()
        {
            if (!(desktopViewer2DMenuController != null)) return false;
            return desktopViewer2DMenuController.IsViewerCommonProfileVisible();
        }

        public void SetViewerCommonLoginAccountVisible(bool value)
        {
            if (desktopViewer2DMenuController == null) return;
            desktopViewer2DMenuController.SetViewerCommonLoginAccountVisible(value);
        }

        public bool IsViewerCommonLoginAccountVisible()
        {
            if (!(desktopViewer2DMenuController != null)) return false;
            return desktopViewer2DMenuController.IsViewerCommonLoginAccountVisible();
        }

        public RectTransform GetViewerCommonLoginAccountRootRectTrans()
        {
            if (!(desktopViewer2DMenuController != null)) return null;
            return desktopViewer2DMenuController.GetViewerCommonLoginAccountRootRectTrans();
        }

        public void SetViewerCommonCanvasWebGameVisible(bool value)
        {
            if (desktopViewer2DMenuController == null) return;
            desktopViewer2DMenuController.SetViewerCommonCanvasWebGameVisible(value);
        }

        public bool IsViewerCommonCanvasWebGameVisible()
        {
            if (!(desktopViewer2DMenuController != null)) return false;
            return desktopViewer2DMenuController.IsViewerCommonCanvasWebGameVisible();
        }
        #endregion

    }
}
