using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.Video;
using VRMeeting.Dialog;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Class for common confirm message uiview controller.
    /// </summary>
    public class CommonConfirmMessageMenuController : MenuController
    {
        protected CommonConfirmMessageMenuView confirmMessageMenuView; // view class
        private CommonConfirmMessageMenuModel confirmMessageMenuModel; // Common model class.

        private Action confirmedCallback; // Callback function for confirm button clicked.
        private Action canceledCallback; // Callback function for cancel button clicked.
        private Action urlCallback; // Callback function for url button clicked.

        /// <summary>
        /// When true, the confirm callback waits for SaveDontShowAgain to report back instead of
        /// running right away.
        /// </summary>
        private bool waitSaveCompleted = false;

        /// <summary>
        /// Written to the controller materials while this dialog is enabled; the old values are put
        /// back on disable.
        /// </summary>
        private const int ForegroundRenderQueue = 3100; // Renderer render queue for interval

        // Dictionary to record controller original render queue
        private Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();
        
        /// <summary>
        /// Set in Open from the callbacks that are present. It decides which 2D confirm events are
        /// accepted.
        /// </summary>
        private VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType
            nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.NoneBtn;
        
        // Function clall when the script instance is being loaded.
        protected override void Awake()
        {
            // Call base MenuController Awake
            base.Awake();

            // Registered in Awake and removed in OnDestroy, so events also arrive while the object
            // is inactive; each handler checks activeSelf for that reason.
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StartListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelecte);
        }

        // This function is called when the MonoBehaviour will be destroyed.
        protected void OnDestroy()
        {
            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StopListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelecte);
        }

        /// <summary>
        /// When true, Update repositions the dialog every frame.
        /// </summary>
        private bool alwaysMoveInFrontOfPlayer = false;
        private bool applyCheckboxValueImmediately = false;
        private void Update()
        {
            if(alwaysMoveInFrontOfPlayer)
            {
                // With the 2D menu open in non-VR mode the offset is passed as -2.5 instead of
                // 2.5.
                if(VRMeeting2DMenuManager.IsOpen && CommonComponent.VRSystem.instance.IsNonVRMode) {
                    VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, -2.5f);
                } else {
                    VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 2.5f);
                }
            }
        }

        /// <summary>
        /// Function for opening the uiview.
        /// </summary>
        /// <param name="openCompleteCallback">Callback when the opening is completed.</param>
        public override void Open(Action openCompleteCallback = null)
        {
            // OnConfirmButtonClicked hides the buttons and shows the loading icon. Reset both here
            // so a reused dialog opens clickable.
            confirmMessageMenuView.SetBtnGroupActive(true);
            confirmMessageMenuView.SetLoadingIconActive(false);

            if (IsCheckBoxDialog())
            {
                // If the saved setting is checked, the dialog is not shown at all. A callback runs
                // at once, base.Open is skipped, no open event is sent and openCompleteCallback is
                // not called.
                confirmMessageMenuModel.RefreshSetting();
                if (confirmMessageMenuModel.IsChcekBoxChecked)
                {
                    if(confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmWithCheckBox ||
                        confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox)
                    {
                        Debug.Log("[CommonConfirmMessageMenuController][Open] Don't Show Again is set. Do not open dialog and call OnConfirmButtonClicked");

                        // Don't show again is set, so don't show dlg, just call OnConfirmButtonClicked
                        if (confirmedCallback != null)
                        {
                            confirmedCallback();
                        }
                    }
                    else if (confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption)
                    {
                        // The saved option picks the callback. Any other value, including an empty
                        // one, calls neither callback.
                        if (confirmMessageMenuModel.DialogOption == "DialogOptionOk")
                        {
                            Debug.Log("[CommonConfirmMessageMenuController][Open] Don't Show Again is set. Do not open dialog and call OnConfirmButtonClicked");

                            // Don't show again is set, so don't show dlg, just call OnConfirmButtonClicked
                            if (confirmedCallback != null)
                            {
                                confirmedCallback();
                            }

                        } else if (confirmMessageMenuModel.DialogOption == "DialogOptionCancel")
                        {
                            Debug.Log("[CommonConfirmMessageMenuController][Open] Don't Show Again is set. Do not open dialog and call OnCancelButtonClicked");

                            // Don't show again is set, so don't show dlg, just call OnCancelButtonClicked
                            if (canceledCallback != null)
                            {
                                canceledCallback();
                            }
                        }
                    }

                }
                else
                {
                    // Type from callbacks: confirm and cancel give ConfirmCancel, confirm only
                    // gives OnlyConfirm, anything else (cancel only or none) stays NoneBtn.
                    base.Open(openCompleteCallback);
                    
                    nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.NoneBtn;
                    if (confirmedCallback != null && canceledCallback != null)
                    {
                        nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.ConfirmCancel;
                    }
                    else if (confirmedCallback != null)
                    {
                        nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.OnlyConfirm;
                    }
                    
                    // Trigger event for opening common message dialog in 2d menu mode.
                    EventBus.TriggerEvent<OpenCommonMessageMenuEvent>(new OpenCommonMessageMenuEvent(
                        confirmMessageMenuView.GetTitle(),
                        confirmMessageMenuView.GetMessage(),
                        confirmMessageMenuView.GetMessageKey(),
                        nowDlgType,
                        VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgGoal.None,
                        confirmMessageMenuModel.DialogType,
                        confirmMessageMenuView.GetConfirmButtonTextKey(), 
                        confirmMessageMenuView.GetCancelButtonTextKey(),
                        null));
                    return;
                }
            }
            else
            {
                base.Open(openCompleteCallback);
                
                nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.NoneBtn;
                if (confirmedCallback != null && canceledCallback != null)
                {
                    nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.ConfirmCancel;
                }
                else if (confirmedCallback != null)
                {
                    nowDlgType = VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.OnlyConfirm;
                }
                
                // Trigger event for opening common message dialog in 2d menu mode.
                EventBus.TriggerEvent<OpenCommonMessageMenuEvent>(new OpenCommonMessageMenuEvent(
                    confirmMessageMenuView.GetTitle(),
                    confirmMessageMenuView.GetMessage(),
                    confirmMessageMenuView.GetMessageKey(),
                    nowDlgType,
                    VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgGoal.None,
                    confirmMessageMenuModel.DialogType,
                    confirmMessageMenuView.GetConfirmButtonTextKey(), 
                    confirmMessageMenuView.GetCancelButtonTextKey(),
                    null));
            }
        }

        /// <summary>
        /// Function for closing the uiview.
        /// </summary>
        /// <param name="closeCompleteCallback">Callback when the closing is completed.</param>
        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);

            // Trigger event for closing common message dialog in 2d menu mode.
            EventBus.TriggerEvent<CloseCommonMessageMenuEvent>(new CloseCommonMessageMenuEvent(
                VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgGoal.None));
        }

        /// <summary>
        /// Function for assigning a UIView to MenuController.
        /// </summary>
        /// <param name="view">UIView to be assigned.</param>
        protected override void SetMenuView(MenuView view)
        {
            // The cast gives null for any other view type, and later view calls would then throw.
            confirmMessageMenuView = view as CommonConfirmMessageMenuView;
        }

        /// <summary>
        /// Function for new MenuModel.
        /// </summary>
        protected override void CreateMenuModel()
        {
            confirmMessageMenuModel = new CommonConfirmMessageMenuModel();
        }

        /// <summary>
        /// Set confirmCallback
        /// </summary>
        /// <param name="confirmedCallback">Callback for confirm button clicked.</param>
        public void SetConfirmedCallback(Action confirmedCallback)
        {
            this.confirmedCallback = confirmedCallback;
        }

        /// <summary>
        /// Set canceledCallback
        /// </summary>
        /// <param name="canceledCallback">Callback for cancel button clicked.</param>
        public void SetCanceledCallback(Action canceledCallback)
        {
            this.canceledCallback = canceledCallback;
        }

        /// <summary>
        /// Set urlCallback
        /// </summary>
        /// <param name="callback">Callback for hyperlink clicked.</param>
        public void SetURLCallback(Action callback)
        {
            this.urlCallback = callback;
        }

        /// <summary>
        /// Set title local key
        /// </summary>
        /// <param name="localizationKey">The localization key of the title text.</param>
        public void SetTitle(string localizationKey)
        {
            confirmMessageMenuView.SetTitle(localizationKey);
        }

        /// <summary>
        /// Set message local key
        /// </summary>
        /// <param name="localizationKey">The localization key of the message text.</param>
        /// <param name="prefix"> extra message which will be shown for desktop If you want to add extra message, you have to prepare in language list</param>
        public void SetMessage(string localizationKey, string prefix = "")
        {
            confirmMessageMenuView.SetMessage(localizationKey, prefix);
        }

        /// <summary>
        /// Set message local key
        /// </summary>
        /// <param name="localizationKey">The localization key of the message text.</param>
        /// <param name="args">extra args for non-VR confirm dialog</param>
        public void SetMessage(string localizationKey, string[] args)
        {
            confirmMessageMenuView.SetMessage(localizationKey, args);
        }

        /// <summary>
        /// Set message dialog ID
        /// </summary>
        /// <param name="dialogId">Message dialog ID.</param>
        public void SetDialogId(string dialogId)
        {
            confirmMessageMenuModel.DialogId = dialogId;
        }

        public void SetApplyCheckboxValueImmediately(bool value)
        {
            this.applyCheckboxValueImmediately = value;
        }

        /// <summary>
        /// Set confirm button text local key
        /// </summary>
        /// <param name="localizationKey">Confirm button text.</param>
        public void SetConfirmButtonText(string localizationKey)
        {
            confirmMessageMenuView.SetConfirmButtonText(localizationKey);
        }

        /// <summary>
        /// Set cancel button text local key
        /// </summary>
        /// <param name="localizationKey">Cancel button text.</param>
        public void SetCancelButtonText(string localizationKey)
        {
            confirmMessageMenuView.SetCancelButtonText(localizationKey);
        }

        /// <summary>
        /// Set message dialog type
        /// </summary>
        /// <param name="dialogType">Message dialog type.</param>
        public void SetDialogType(VRMeetingDialogManager.DialogType dialogType)
        {
            confirmMessageMenuModel.DialogType = dialogType;
            // The view may not be assigned yet. In that case the check box keeps the view's
            // default "don't show again" text.
            if (confirmMessageMenuView != null)
            {
                if (confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmWithCheckBox ||
                    confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox)
                {
                    confirmMessageMenuView.SetCheckBoxTextDontShowAgain();
                }
                else if (confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption)
                {
                    confirmMessageMenuView.SetCheckBoxTextApplySetting();
                }
            }
        }

        /// <summary>
        /// The function which will be called when this object be enabled
        /// </summary>
        protected virtual void OnEnable()
        {
            // Paired with the leave-focus events in OnDisable. Both identify the menu by
            // gameObject.name.
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(gameObject.name));
            EventBus.TriggerEvent<OverlayMenuFocusEvent>(new OverlayMenuFocusEvent(gameObject.name));
            confirmMessageMenuView.ChangeLanguage();

            // Every enable starts the check box unchecked in both model and view, so a choice from
            // an earlier showing is not carried over.
            if (confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmWithCheckBox ||
                confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox ||
                confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption)
            {
                confirmMessageMenuModel.IsChcekBoxChecked = false;
                confirmMessageMenuView.SetCheckBox(confirmMessageMenuModel.IsChcekBoxChecked);
            }
            // Paired with RestoreControllerRenderQueue in OnDisable; the stored values live only
            // between those two calls.
            StoreAndUpdateControllerRenderQueue();
            // Settings changes are handled only while the dialog is enabled.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        /// <summary>
        /// The function which will be called when this object be disabled
        /// </summary>
        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            RestoreControllerRenderQueue();
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent<OverlayMenuLeaveFocusEvent>(new OverlayMenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// The function which will be called confirm button clicked
        /// </summary>
        public virtual void OnConfirmButtonClicked()
        {
            // Hiding the buttons blocks a second click while the save runs. Open shows them again.
            confirmMessageMenuView.SetBtnGroupActive(false);
            confirmMessageMenuView.SetLoadingIconActive(true);

            if (IsCheckBoxDialog() == true)
            {
                Debug.Log("[CommonConfirmMessageMenuCheckBoxController][OnConfirmButtonClicked] Save dialog setting to server. Dialog id: " +
                    confirmMessageMenuModel.DialogId + ", option: DialogOptionOk");
                // Deferred mode: the callback runs when the save reports back, whatever the value
                // of isComplete.
                if (waitSaveCompleted)
                {
                    VRMeetingDialogManager.instance.SaveDontShowAgain(confirmMessageMenuModel.DialogId,
                        confirmMessageMenuModel.IsChcekBoxChecked, "DialogOptionOk",
                        delegate (bool isComplete)
                        {
                            if (confirmedCallback != null)
                            {
                                confirmedCallback();
                            }
                        });
                } else
                {
                    // The save runs without a completion callback and the confirm callback runs
                    // immediately, so it may finish before the save does.
                    VRMeetingDialogManager.instance.SaveDontShowAgain(confirmMessageMenuModel.DialogId,
                        confirmMessageMenuModel.IsChcekBoxChecked, "DialogOptionOk", null);
                    if (confirmedCallback != null)
                    {
                        confirmedCallback();
                    }
                }
            } else
            {
                if (confirmedCallback != null)
                {
                    confirmedCallback();
                }
            }
        }

        /// <summary>
        /// The function which will be called cancel button clicked.
        /// </summary>
        public virtual void OnCancelButtonClicked()
        {
            // Only the option dialog records a cancel. Other check box dialogs save nothing on
            // cancel.
            if (confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption)
            {
                Debug.Log("[CommonConfirmMessageMenuCheckBoxController][OnCancelButtonClicked] Save dialog setting to server. Dialog id: " +
                    confirmMessageMenuModel.DialogId + ", option: DialogOptionCancel");
                VRMeetingDialogManager.instance.SaveDontShowAgain(confirmMessageMenuModel.DialogId,
                    confirmMessageMenuModel.IsChcekBoxChecked, "DialogOptionCancel", null);
            }

            // Callback CancelButtonClicked
            if (canceledCallback != null)
            {
                canceledCallback();
            }
        }

        /// <summary>
        /// The function which will be called hyperlink button clicked.
        /// </summary>
        public void OnClickHyperLink()
        {
            urlCallback?.Invoke();
        }

        /// <summary>
        /// The function which will control confirm message always follow user head or not
        /// </summary>
        /// <param name="isFollow">Follow user or not.</param>
        public void AlwaysFollowUser(bool isFollow, Vector3 worldPos)
        {
            // Nothing happens without a CameraRigTracker. Enabling the tracker records its offset
            // in OnEnable; SetWorldPosition then moves the dialog and records the new offset.
            CameraRigTracker tracker = GetComponent<CameraRigTracker>();
            if (tracker != null)
            {
                tracker.enabled = isFollow;
                if (isFollow)
                {
                    tracker.SetWorldPosition(worldPos);
                    // Turned toward the HMD after the move, so the facing is computed from the new
                    // position.
                    MenuUtil.FaceHmd(transform, Vector3.up);
                }
            }
        }

        public void SetAlwaysMoveInFrontOfPlayer(bool follow) {
            alwaysMoveInFrontOfPlayer = follow;
        }
        /// <summary>
        /// Function for receiving CommonConfirmMenuClickedEvent
        /// </summary>
        /// <param name="nowEvent">CommonConfirmMenuClickedEvent object.</param>
        public void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            // activeSelf ignores the parents, so an object that is active itself but under an
            // inactive parent still handles the event.
            if (!gameObject.activeSelf)
            {
                Debug.LogWarning("[CommonConfirmMessageMenuController] Don't handle this confirm event, due to the object is deactive");
                return;
            }
            
            // The 2D event must match the open dialog's type. A confirm-only click does not
            // confirm a ConfirmCancel dialog, and a NoneBtn dialog never confirms.
            if ( (nowEvent.IsConfirmOnly && nowDlgType == VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.OnlyConfirm) ||
                (!nowEvent.IsConfirmOnly && nowDlgType == VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController.DlgType.ConfirmCancel))
            {
                // Callback OnConfirmButtonClicked
                OnConfirmButtonClicked();
            }
        }

        /// <summary>
        /// Function for receiving CommonCancelMenuClickedEvent
        /// </summary>
        /// <param name="nowEvent">CommonCancelMenuClickedEvent object.</param>
        public void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            // Unlike confirm, cancel events are not filtered by dialog type.
            if (!gameObject.activeSelf)
            {
                Debug.LogWarning("[CommonConfirmMessageMenuController] Don't handle this cancel event, due to the object is deactive");
                return;
            }
            
            // Callback OnCancelButtonClicked
            OnCancelButtonClicked();
        }

        /// <summary>
        /// Function for receiving CommonCheckBoxSelectedEvent
        /// </summary>
        /// <param name="nowEvent">CommonCheckBoxSelectedEvent object.</param>
        public void OnReceiveCommonCheckBoxSelecte(CommonCheckBoxSelectedEvent nowEvent)
        {
            if (!gameObject.activeSelf)
            {
                Debug.LogWarning("[OnReceiveCommonCheckBoxSelecte] Don't handle this cancel event, due to the object is deactive");
                return;
            }

            SetCheckBoxValue(nowEvent.isChecked);
        }

        /// <summary>
        /// The function which will be called check box clicked
        /// </summary>
        public void OnCheckBoxClicked()
        {
            if(IsCheckBoxDialog())
            {
                // Toggles the current value. With immediate apply, the new value is saved with
                // DialogOptionOk whatever the dialog type.
                SetCheckBoxValue(!confirmMessageMenuModel.IsChcekBoxChecked);
                if (applyCheckboxValueImmediately)
                    VRMeetingDialogManager.instance.SaveDontShowAgain(confirmMessageMenuModel.DialogId, confirmMessageMenuModel.IsChcekBoxChecked, "DialogOptionOk", null);
            }
        }

        /// <summary>
        /// Function for setting whether to wait for the save to complete.
        /// </summary>
        /// <param name="wait">True, if the menu will wait for the save to complete.</param>
        public void SetWaitSaveCompleted(bool wait)
        {
            waitSaveCompleted = wait;
        }

        private void SetCheckBoxValue(bool value)
        {
            Debug.Log("[CommonConfirmMessageMenuController::SetCheckBoxValue] value" + value);

            confirmMessageMenuModel.IsChcekBoxChecked = value;
            confirmMessageMenuView.SetCheckBox(confirmMessageMenuModel.IsChcekBoxChecked);
        }

        private bool IsCheckBoxDialog()
        {
            if (confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmWithCheckBox ||
                confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBox ||
                confirmMessageMenuModel.DialogType == VRMeetingDialogManager.DialogType.ConfirmCancelWithCheckBoxOption)
            {
                return true;
            }

            return false;
        }

        private void StoreAndUpdateControllerRenderQueue()
        {
            // Clearing is required because Dictionary.Add throws on a renderer already stored. The
            // same throw happens if one renderer is found under both controllers.
            originControllerRenderQueues.Clear();
            Renderer[] renderers;
            Renderer[] leftRenderers = null;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                leftRenderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                // Both controllers are stored before either is changed. sharedMaterial can be
                // shared, and storing after the right side's update would record
                // ForegroundRenderQueue as the original.
                StoreOriginalRenderQueue(leftRenderers, originControllerRenderQueues);
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(renderers, originControllerRenderQueues);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }
            if (leftRenderers != null)
            {
                UpdateRenderQueue(leftRenderers, ForegroundRenderQueue);
            }
        }

        private void RestoreControllerRenderQueue()
        {
            Renderer[] renderers;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }
        }

        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            for (int i = 0; i < renderers.Length; i++) 
            {
                if(renderers[i].sharedMaterial != null)
                {
                    // Writing sharedMaterial changes every renderer that uses that material, not
                    // only this controller.
                    renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
                }
            }
        }

        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderers that were not present at store time, or that had no material then, are
                // left as they are.
                if (renderQueues.ContainsKey(renderers[i]) && renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                }
            }
        }

        /// <summary>
        /// Called when the PDS settings are changed
        /// </summary>
        /// <param name="theEvent">The settings changed event.</param>
        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if(theEvent.settingItemId == SettingsItemId.Language)
            {
                confirmMessageMenuView.ChangeLanguage();
            } else if (theEvent.settingItemId == SettingsItemId.AlwaysAskWhenLeaveMeeting)
            {
                // The check box is the inverse of the setting: "always ask" true shows unchecked.
                if (confirmMessageMenuModel.DialogId == "LeaveMeetingDialog")
                {
                    if (IsCheckBoxDialog())
                    {
                        // Throws InvalidCastException if newSettingValue is not a bool.
                        bool newValue = (bool)theEvent.newSettingValue;
                        SetCheckBoxValue(!newValue);
                    }
                }
            } else if (theEvent.settingItemId == SettingsItemId.AlwaysAskWhenQuittingApp)
            {
                if (confirmMessageMenuModel.DialogId == "QuitAppAndSignOutDialog")
                {
                    if (IsCheckBoxDialog())
                    {
                        bool newValue = (bool)theEvent.newSettingValue;
                        // Same inversion as the leave-meeting setting.
                        SetCheckBoxValue(!newValue);
                    }
                }
            }
        }
    }
}
