/*
 * Shares one keyboard object among many callers, each identified by an integer instance id.
 * CreateOrReOpenKeyboard creates the keyboard prefab on first use. It then saves the previous
 * caller's pose into a per-id settings table, swaps the controller's callbacks for the new
 * caller's stored ones, and places, rotates and opens the keyboard. Most other public methods
 * forward to the controller taken from that object, so they need an earlier CreateOrReOpenKeyboard
 * call. A keyboard-language settings event either switches the keyboard to English at once or
 * marks the change for the next open. The render-queue section moves the keyboard's materials and
 * layer to an overlay state and back, using queues recorded when the prefab is instantiated.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.NotificationEvents;
using VRMeeting.Events.PDS;
using VRMeeting.Menu;

public class MultiLanguageKeyboardManager : ManagerComponent<MultiLanguageKeyboardManager>
    {
        // Keyboard Dictionary
        private Dictionary<int, KeyboardBasedSettings> keyboardTable = new Dictionary<int, KeyboardBasedSettings>();

        // KeyboardObj
        GameObject keyboardObj;

        /// <summary>
        /// Taken from keyboardObj on the first CreateOrReOpenKeyboard and null before that. This is
        /// why many forwarding methods check it and log an error instead of calling through.
        /// </summary>
        MultiLanguageKeyboardController keyboardMenuController;

        // Current Keyboard settings
        KeyboardBasedSettings currentKeyboardSetting;

        // Whether the keyboard language setting is dirty
        bool isKeyboardLanguageSettingDirty = false;

        // Current Keyboard's location
        bool isCurrentKeyboardVertical = false;

        public bool IsCurrentKeyboardVertical
        {
            get
            {
                return isCurrentKeyboardVertical;
            }

            set
            {
                isCurrentKeyboardVertical = value;
            }
        }

        /// <summary>
        /// Assigned to every child Image while the keyboard is in the foreground. Restoring sets
        /// image materials to null, not back to what they held before.
        /// </summary>
        [SerializeField]
        public Material foregroundMaterial;

        /// <summary>
        /// Render queue given to the keyboard's renderer shared materials in the foreground state.
        /// Text materials get this value plus 5 (3105), so text is queued after the other keyboard
        /// parts.
        /// </summary>
        static readonly int ForegroundRenderQueue = 3100;

        /// <summary>
        /// Guards both transitions, so repeated SetToForegroundRenderQueue or
        /// SetToNormalRenderQueue calls do nothing until the state flips.
        /// </summary>
        private bool isSetToForeground;


        void Start()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            // Empties the settings table when the component starts.
            keyboardTable.Clear();
        }

        private void OnDestroy()
        {
            // Pairs with the subscription made in Start, using the same handler.
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        #region Event
        void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Other settings items are ignored here.
            if (theEvent.settingItemId == SettingsItemId.KeyboardLanguage)
            {
                // A non-null entry means the controller has already been fetched. The language is
                // switched to English straight away, and the change-language button is enabled
                // only when the stored keyboard language setting is nonzero. With no active entry,
                // the change waits for the next open through the dirty flag.
                if (currentKeyboardSetting != null)
                {
                    keyboardMenuController.SetCurrentLanguage(KeyboardLanguageType.ENG);
                    keyboardMenuController.SetChangeLanguageBtnEnabled(PDSSettingsUtils.GetKeyboardLanguage() == 0 ? false : true);
                }
                else
                {
                    isKeyboardLanguageSettingDirty = true;
                }
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// 开启Keyboard并配置组件功能
        /// </summary>
        /// <param name="instanceID">KeyboardInstance's id</param>
        /// <param name="cuurentKeyboardPlace">The keyboard place tag</param>
        /// <param name="autoClearInput">Whether enable auto clean input when Keyboard opens</param>
        /// <param name="onKeyboardFunctionKeyClcikedCallback">Callback for Keyboard Function Keys (Send, Delete) click event</param>
        /// <param name="onKeyboardOpenedCallback">Callback for Keyboard opened</param>
        /// <param name="onKeyboardClosedCallback">Callback for Keyboard closed</param>
        ///
        /// 如果有 keyboardMenuController 修改正确的 Keyboard位置 回调函数
        /// 没有 keyboardMenuController 实例化
        public void CreateOrReOpenKeyboard(int instanceID, Vector3 worldPos, Vector3 localScale, Vector3 localRotateAngle, CurrentKeyboardPlace cuurentKeyboardPlace = CurrentKeyboardPlace.UnKnown, bool autoClearInput = true,
            Action onCloseKeyboardBtnClickedCallback = null, Action<MultiLanguageKeyboardBaseController.KeyType, string> onKeyboardFunctionKeyClcikedCallback = null, Action<bool> onInputDirtyCallback = null,
            EventHandler onKeyboardOpenedCallback = null, EventHandler onKeyboardClosedCallback = null,bool autoSetSpawnPos = false,Transform contentCenterTransform = null)
        {
            // Lazy creation: after the first call, the same object is reused for every instance
            // id.
            if (keyboardObj == null)
            {
                CreateKeyboardInstance();
            }

            // Fetched once and kept. It is never re-fetched while keyboardObj stays the same
            // object.
            if (keyboardMenuController == null)
            {
                keyboardMenuController = keyboardObj.GetComponent<MultiLanguageKeyboardController>();
            }

            // record last time's keyboard transform
            // 锁定上一个Keyboard实例的tramsform， 关闭Keyboard
            if (currentKeyboardSetting != null)
            {
                // Saves the outgoing caller's world pose so SetKeyboardTranformToLast can return
                // to it after another id has been opened.
                currentKeyboardSetting.lastPosition = keyboardObj.transform.position;
                currentKeyboardSetting.lastRotation = keyboardObj.transform.rotation;

                // Writing back through the indexer re-inserts the entry if it has been removed
                // from the table under its id.
                keyboardTable[currentKeyboardSetting.instanceID] = currentKeyboardSetting;
            }
            // Hides the keyboard while callbacks and pose are swapped. It is activated again just
            // before OpenKeyboard.
            keyboardObj.SetActive(false);

            // Drops every callback of the previous caller. This includes the input-string-changed
            // callback, which is not kept in the settings, so callers must set it again after each
            // open.
            UnRegisterKeyboardCallback();

            // 查表是否有当前Keyboard的相关配置
            if (!keyboardTable.TryGetValue(instanceID, out currentKeyboardSetting))
            {
                currentKeyboardSetting = new KeyboardBasedSettings();
                currentKeyboardSetting.instanceID = instanceID;
                currentKeyboardSetting.currentKeyboardPlace = cuurentKeyboardPlace;
                currentKeyboardSetting.autoClearInput = autoClearInput;
                currentKeyboardSetting.onCloseKeyboardBtnClickedCallback = onCloseKeyboardBtnClickedCallback;
                currentKeyboardSetting.onKeyboardFunctionKeyClcikedCallback = onKeyboardFunctionKeyClcikedCallback;
                currentKeyboardSetting.onInputDirtyCallback = onInputDirtyCallback;
                currentKeyboardSetting.onKeyboardOpenedCallback = onKeyboardOpenedCallback;
                currentKeyboardSetting.onKeyboardClosedCallback = onKeyboardClosedCallback;

                // Cannot collide, because TryGetValue just missed this id.
                keyboardTable.Add(instanceID, currentKeyboardSetting);
            }

            // The shared controller is set up from the entry in this order: button layout,
            // callbacks, then the auto-clear flag.
            SetKeyboardControlBtn(currentKeyboardSetting.currentKeyboardPlace);
            RegisterKeyboardCallback(currentKeyboardSetting.onCloseKeyboardBtnClickedCallback, currentKeyboardSetting.onKeyboardFunctionKeyClcikedCallback,
                currentKeyboardSetting.onInputDirtyCallback, currentKeyboardSetting.onKeyboardOpenedCallback, currentKeyboardSetting.onKeyboardClosedCallback);
            SetAutoClearInput(currentKeyboardSetting.autoClearInput);

            // 配置Keyboard位置
            keyboardObj.transform.position = worldPos;
            keyboardObj.transform.localScale = localScale;
            // Local rotation is reset so the Rotate below starts from the parent's orientation
            // instead of adding to the previous caller's rotation.
            keyboardObj.transform.localRotation = Quaternion.identity;
            // Negates the pitch, adds a half turn of yaw and keeps the roll. For example, (10, 30,
            // 0) becomes (10 - 20, 30 + 180, 0) = (-10, 210, 0), applied about the keyboard's own
            // axes.
            localRotateAngle = localRotateAngle + new Vector3(-2 * localRotateAngle.x, 180f, 0f);
            keyboardObj.transform.Rotate(localRotateAngle, Space.Self);

            // The object is activated before OpenKeyboard is called on its controller.
            keyboardObj.SetActive(true);
            // A pending language change is handled here. The flag is cleared, the change-language
            // button is updated from the setting, and the keyboard opens in English instead of its
            // current language.
            if (isKeyboardLanguageSettingDirty)
            {
                isKeyboardLanguageSettingDirty = false;
                keyboardMenuController.SetChangeLanguageBtnEnabled(PDSSettingsUtils.GetKeyboardLanguage() == 0 ? false : true);
                keyboardMenuController.OpenKeyboard(KeyboardLanguageType.ENG);
            }
            else
            {
                keyboardMenuController.OpenKeyboard(KeyboardLanguageType.CURRENT);
            }

            // Auto placement runs after opening, so it can override worldPos and the rotation set
            // above. It may also close the keyboard again when the head is too close to the
            // content.
            if (autoSetSpawnPos)
            {
                AutoSetSpawnPosition(contentCenterTransform, instanceID);
            }

        }


        /// <summary>
        /// Unlike most forwarders, this one has no controller null check, so the keyboard must have
        /// been opened at least once.
        /// </summary>
        public void SetWhiteSpaceButtonEnabled(bool enabled)
        {
            keyboardMenuController.SetWhiteSpaceButtonEnabled(enabled);
        }

        /// <summary>
        /// Get Current keyboard's position
        /// </summary>
        /// <returns>Position in Vector3</returns>
        public Vector3 GetCurrentKeyboardPosition()
        {
            // Returns the zero vector before the keyboard has been created.
            if (keyboardObj != null)
            {
                return keyboardObj.transform.position;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Get Current keyboard's rotation
        /// </summary>
        /// <returns>Rotation in Quaternion</returns>
        public Quaternion GetCurrentKeyboardRotation()
        {
            if (keyboardObj != null)
            {
                return keyboardObj.transform.rotation;
            }
            // Identity before the keyboard has been created.
            return Quaternion.identity;
        }

        /// <summary>
        /// Whether Current keyboard is visible
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentKeyboardVisible()
        {
            if (keyboardMenuController != null)
            {
                return keyboardMenuController.IsKeyboardVisible();
            }
            // False before any keyboard has been opened.
            return false;
        }

        /// <summary>
        /// Get Current keyboard language type
        /// </summary>
        /// <returns></returns>
        public KeyboardLanguageType GetCurrentKeyboardLanguageType()
        {
            if (keyboardMenuController != null)
            {
                return keyboardMenuController.CurrentUsedKeyboardType;
            }
            // CURRENT is returned as the fallback before a controller exists.
            return KeyboardLanguageType.CURRENT;
        }

        /// <summary>
        /// Set Current keyboard to last recorded place
        /// </summary>
        public void SetKeyboardTranformToLast()
        {
            // lastPosition and lastRotation are written only when another id is opened. For an
            // entry that has never been switched away from, they are still Vector3.zero and
            // identity. An active entry is required, since currentKeyboardSetting is dereferenced.
            keyboardObj.transform.position = currentKeyboardSetting.lastPosition;
            keyboardObj.transform.rotation = currentKeyboardSetting.lastRotation;
        }

        public void SetKeyboardPos(Vector3 keyboardPos)
        {
            keyboardObj.transform.position = keyboardPos;
        }

        public void SetKeyboardRot(Quaternion rotation)
        {
            keyboardObj.transform.rotation = rotation;
        }

        public void SetKeyboardLookAt(Transform target)
        {
            keyboardObj.transform.LookAt(target);
        }

        public void SetKeyboardLookAt(Vector3 targetPoint)
        {
            keyboardObj.transform.LookAt(targetPoint);
        }

        /// <summary>
        /// Transform.Rotate with no space argument rotates about the keyboard's own local axes,
        /// adding to its current orientation.
        /// </summary>
        public void RotateKeyboard(Vector3 angle)
        {
            keyboardObj.transform.Rotate(angle);
        }

        /// <summary>
        /// Clear Input Field
        /// </summary>
        public void ClearInputString()
        {
            // Needs the controller to exist; there is no null check.
            keyboardMenuController.ClearInputText();
        }

        /// <summary>
        /// Get Current Keyboard ID
        /// </summary>
        /// <returns></returns>
        public int GetCurrentKeyboardID()
        {
            if (currentKeyboardSetting != null)
            {
                // Returns -1 when no entry is active, the same value an unset
                // KeyboardBasedSettings.instanceID holds.
                return currentKeyboardSetting.instanceID;
            }
            return -1;
        }


        /// <summary>
        /// Whether enable auto clear input when the Keyboard opens.
        /// </summary>
        public void SetAutoClearInput(bool enableAutoClearInput)
        {
            keyboardMenuController.EnableAutoClearInput(enableAutoClearInput);
        }

        /// <summary>
        /// If enable, when press button will send event.
        /// </summary>
        /// <param name="isDirty"></param>
        public void SetEnterKeyPressed(bool isDirty)
        {
            keyboardMenuController.SetEnterKeyPressed(isDirty);
        }

        public void SetKeyboardLanguage(KeyboardLanguageType language)
        {
            keyboardMenuController.OpenKeyboard(language);
        }


        /// <summary>
        /// Closes only when instanceID is the active one. Any other id is a no-op, so one caller
        /// cannot close a keyboard another caller opened. The entry and its registered callbacks
        /// stay in place.
        /// </summary>
        public void CloseKeyboard(int instanceID)
        {
            if (keyboardMenuController == null)
            {
                return;
            }
            // Try to find Current Instance
            if (currentKeyboardSetting != null)
            {
                if (currentKeyboardSetting.instanceID == instanceID)
                {
                    // The controller's close runs before the object is deactivated.
                    keyboardMenuController.CloseKeyboard();
                    keyboardObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Forgets an id's stored settings, so its next CreateOrReOpenKeyboard builds a fresh entry
        /// from the arguments given then.
        /// </summary>
        public void RemoveRegisteredKeyboard(int instanceID)
        {
            if (keyboardTable.ContainsKey(instanceID))
            {
                keyboardTable.Remove(instanceID);
            }

            if(currentKeyboardSetting != null)
            {
                if(currentKeyboardSetting.instanceID == instanceID)
                {
                    // With the active entry cleared, the next open skips saving a pose for it. Its
                    // callbacks stay on the controller until that next open unregisters them.
                    currentKeyboardSetting = null;
                }
            }
        }

        public void SetPrivate(bool isPrivate)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetPrivate] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetPrivate(isPrivate);
        }

        public void SetVoiceBtnEnabled(bool isEnable)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetVoiceBtnEnabled] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetVoiceBtnEnabled(isEnable);
        }
        public void SetSettingBtnEnabled(bool isEnable)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetSettingBtnEnabled] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetSettingBtnEnabled(isEnable);
        }

        public void SetLanguageChangeEnable(bool bEnable)
        {
            // No controller null check here.
            keyboardMenuController.SetChangeLanguageBtnEnabled(bEnable);
        }

        //Gets text from input field (type in) display area of GetInfo's GameObject. So far it can only be used in chat box.
        public string GetText()
        {
            // No controller null check here.
            return keyboardMenuController.GetText();
        }

        public void SetText(string inputText)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetText] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetText(inputText);
        }

        public void SetPrivateTextVisible(bool isPrivateTextVisible)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetPrivateTextVisible] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetPrivateTextVisible(isPrivateTextVisible);
        }

        public void SetInputTextFieldVisible(bool isInputTextFieldVisible)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetInputTextFieldVisible] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetInputTextFieldVisible(isInputTextFieldVisible);
        }

        /// <summary>
        /// Replaces only the controller's key-press callback, not the stored entry. The next
        /// CreateOrReOpenKeyboard puts the entry's own callback back.
        /// </summary>
        public void SetKeyPressedCallback(Action<MultiLanguageKeyboardBaseController.KeyType, string> onKeyboardFunctionKeyClcikedCallback)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetKeyPressedCallback] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetKeyPressCallback(onKeyboardFunctionKeyClcikedCallback);
        }

        /// <summary>
        /// Every CreateOrReOpenKeyboard clears this callback, and it is not stored per id, so it
        /// has to be set again after each open.
        /// </summary>
        public void SetInputStringChangedCallback(Action<string> onInputStringChangedCallback)
        {
            if (null == keyboardMenuController)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetInputStringChangedCallback] keyboardMenuController is null");
                return;
            }

            keyboardMenuController.SetInputStringChangedCallback(onInputStringChangedCallback);
        }

        /// <summary>
        /// Places the keyboard between the headset and a content object, based on their horizontal
        /// distance. A null content transform leaves the pose set by CreateOrReOpenKeyboard
        /// unchanged.
        /// </summary>
        void AutoSetSpawnPosition(Transform contentCenterTransform, int instanceId)
        {
            if (contentCenterTransform != null)
            {
                // Horizontal vector from the head toward the content. Its y is zeroed, so a height
                // difference affects neither the distance nor the direction.
                var blackboardToRootVector = new Vector3(
                    contentCenterTransform.position.x - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x,
                    0, contentCenterTransform.position.z - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);

                var distance = blackboardToRootVector.magnitude;
                var keyboardPos = Vector3.zero;
                var currentStandPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

                // Far case. The keyboard goes 0.55 units toward the content and is lowered by 2/9
                // of StandPoseHmdHeight. For example, with a height of 1.8, a head at (0, 1.7, 0)
                // and content straight ahead on z, it lands at (0, 1.3, 0.55). It then looks
                // straight at the head.
                if (distance >= 0.75f)
                {
                    keyboardPos = currentStandPos - new Vector3(0, 2 * (VRMeetingAvatarManager.instance.StandPoseHmdHeight / 9f),
                                      0) + blackboardToRootVector.normalized * 0.55f;
                    SetKeyboardPos(keyboardPos);
                    SetKeyboardLookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform);
                    isCurrentKeyboardVertical = false;
                    return;
                }
                else if (distance >= 0.6f)
                {
                    keyboardPos = currentStandPos - new Vector3(0, 2 * (VRMeetingAvatarManager.instance.StandPoseHmdHeight / 9f),
                      0) + blackboardToRootVector.normalized * 0.55f;
                    var lookAtPos = new Vector3(VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x, keyboardPos.y,
                        VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);
                    SetKeyboardPos(keyboardPos);
                    SetKeyboardLookAt(lookAtPos);
                    isCurrentKeyboardVertical = true;
                    return;
                }
                else
                {
                    Debug.LogFormat("[MultiKeyboardTransHandler][AdjustPosition]: {0} shouldn't have keyboard at this time.", contentCenterTransform.gameObject.name);
                    CloseKeyboard(instanceId);
                    EventBus.TriggerEvent(new KeyboardNotificationEvent());
                }
            }
        }
        #endregion

        #region private functions

        /// <summary>
        /// The guard repeats the caller's check. Renderer and font render queues are recorded right
        /// after instantiation, before any foreground change, so restoring returns to the prefab's
        /// values.
        /// </summary>
        void CreateKeyboardInstance()
        {
            if (keyboardObj == null)
            {
                keyboardObj = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.KeyboardPrefabsCategory.uiKeyboardV3Prefab, transform);
                StoreKeyboardRenderQueue();
                StoreKeyboardFontOriginalRenderQueue();
            }
        }

        void SetKeyboardControlBtn(CurrentKeyboardPlace cuurentKeyboardPlace)
        {
            // Picks the control-button layout for the entry's place tag. UnKnown and any other
            // unlisted place fall back to the in-room layout.
            switch (cuurentKeyboardPlace)
            {
                case CurrentKeyboardPlace.Lobby:
                    {
                        keyboardMenuController.SetLobbyKeyboardControlBtn();
                        
                        break;
                    }
                case CurrentKeyboardPlace.CreateMeetingDescription:
                    {
                        keyboardMenuController.SetCreateRoomDescriptionKeyboardControlBtn();
                        break;
                    }
                case CurrentKeyboardPlace.Room:
                    {
                        keyboardMenuController.SetInRoomKeyboardControlBtn();
                   
                        break;
                    }
                case CurrentKeyboardPlace.VirtualDesktop:
                    {
                        keyboardMenuController.SetVirtualDesktopKeyboardControlBtn();
                        break;
                    }
                default:
                    {
                        keyboardMenuController.SetInRoomKeyboardControlBtn();
                        break;
                    }
            }
        }

        void RegisterKeyboardCallback(Action onCloseKeyboardBtnClickedCallback, Action<MultiLanguageKeyboardBaseController.KeyType, string> onKeyboardFunctionKeyClcikedCallback,
            Action<bool> onInputDirtyCallback, EventHandler onKeyboardOpenedCallback, EventHandler onKeyboardClosedCallback)
        {
            // Opened and closed handlers are added with +=. This relies on
            // UnRegisterKeyboardCallback having set both events to null first, so handlers from
            // earlier opens do not pile up.
            keyboardMenuController.AddOnCloseBtnClickedCallback(onCloseKeyboardBtnClickedCallback);
            keyboardMenuController.SetKeyPressCallback(onKeyboardFunctionKeyClcikedCallback);
            keyboardMenuController.SetInputDirtyCallback(onInputDirtyCallback);
            keyboardMenuController.KeyboardOpened += onKeyboardOpenedCallback;
            keyboardMenuController.KeyboardClosed += onKeyboardClosedCallback;
        }

        /// <summary>
        /// Must run before RegisterKeyboardCallback. It clears the close-button list, resets the
        /// key-press, input-dirty and input-string callbacks to null, and assigns null to both
        /// events.
        /// </summary>
        void UnRegisterKeyboardCallback()
        {
            keyboardMenuController.ClearCloseBtnClickedCallback();
            keyboardMenuController.SetKeyPressCallback(null);
            keyboardMenuController.SetInputDirtyCallback(null);
            keyboardMenuController.SetInputStringChangedCallback(null);
            keyboardMenuController.KeyboardOpened = null;
            keyboardMenuController.KeyboardClosed = null;
        }

        #endregion

        #region RenderQueue

        /// <summary>
        /// Switches renderer queues, image materials and text queues, then moves the whole
        /// hierarchy to the OverlayUI layer. The text step dereferences keyboardObj without a
        /// check, so the keyboard must already exist.
        /// </summary>
        public void SetToForegroundRenderQueue()
        {
            Debug.Log("[MultiLanguageKeyboardManager][SetToForegroundRenderQueue]");
            if (isSetToForeground)
            {
                return;
            }
            // These queues are changed on shared materials, so any other objects using the same
            // material assets pick up the foreground queue too.
            SetKeyboardRenderQueueToForeground();
            SetKeyboardImageMaterialToForeground();
            SetKeyboardFontMaterialToForeground();
            VRMeeting.LayerUtils.SetLayerRecursively(keyboardObj, LayerMask.NameToLayer("OverlayUI"));
            isSetToForeground = true;
        }

        /// <summary>
        /// Reverses the foreground state. Renderers go back to their recorded queues, images get a
        /// null material, every text gets the single recorded font queue, and the hierarchy moves
        /// back to the UI layer.
        /// </summary>
        public void SetToNormalRenderQueue()
        {
            Debug.Log("[MultiLanguageKeyboardManager][SetToNormalRenderQueue]");
            if (!isSetToForeground)
            {
                return;
            }
            RestoreKeyboardRenderQueue();
            RestoreKeyboardImageMaterial();
            RestoreKeyboardFontRenderQueue();
            VRMeeting.LayerUtils.SetLayerRecursively(keyboardObj, LayerMask.NameToLayer("UI"));
            isSetToForeground = false;
        }

        public void ActiveIME(bool value)
        {
            if (keyboardMenuController == null)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][ActiveIME] keyboardMenuController is null");
                return;
            }
            keyboardMenuController.ActiveIME(value);
        }

        public void SetForceFocusInputActive(bool value)
        {
            if (keyboardMenuController == null)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetForceFocusInputActive] keyboardMenuController is null");
                return;
            }
            keyboardMenuController.SetForceFocusInputActive(value);
        }

        public void SetContinueEditAfterEndEdit(bool value)
        {
            if (keyboardMenuController == null)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][SetContinueEditAfterEndEdit] keyboardMenuController is null");
                return;
            }
            keyboardMenuController.SetContinueEditAfterEndEdit(value);
        }

        public void RegisterInputField(TMPro.TMP_InputField theInputField)
        {
            if (keyboardMenuController == null)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][RegisterInputField] keyboardMenuController is null");
                return;
            }
            keyboardMenuController.RegisterInputField(theInputField);
        }

        public void UnRegisterInputField(TMPro.TMP_InputField theInputField)
        {
            if (keyboardMenuController == null)
            {
                Debug.LogError("[MultiLanguageKeyboardManager][UnRegisterInputField] keyboardMenuController is null");
                return;
            }
            keyboardMenuController.UnRegisterInputField(theInputField);
        }

        private void SetKeyboardImageMaterialToForeground()
        {
            if (keyboardObj == null)
            {
                Debug.LogWarning("[MultiLanguageKeyboardManager][SetKeyboardImageMaterialToForeground] keyboardObj is null");
                return;
            }
            // Passing true includes inactive children, so keys that are hidden at the moment are
            // switched as well.
            var images = keyboardObj.GetComponentsInChildren<Image>(true);
            foreach (var image in images)
            {
                Debug.Log("[MultiLanguageKeyboardManager][SetKeyboardImageMaterialToForeground] " + image.name);
                image.material = foregroundMaterial;
            }
        }

        private void RestoreKeyboardImageMaterial()
        {
            if (keyboardObj == null)
            {
                return;
            }
            var images = keyboardObj.GetComponentsInChildren<Image>(true);
            foreach (var image in images)
            {
                image.material = null;
            }
        }

        /// <summary>
        /// Filled once when the keyboard is instantiated, keyed by renderer. Renderers without a
        /// shared material are left out.
        /// </summary>
        private Dictionary<Renderer, int> originKeyboardRenderQueues = new Dictionary<Renderer, int>();

        private void StoreKeyboardRenderQueue()
        {
            originKeyboardRenderQueues.Clear();
            if (keyboardObj == null)
            {
                return;
            }
            // Inactive renderers are included, so the recorded set matches the set that
            // SetKeyboardRenderQueueToForeground later changes.
            var ldRenderers = keyboardObj.GetComponentsInChildren<Renderer>(true);
            StoreOriginalRenderQueue(ldRenderers, originKeyboardRenderQueues);
        }

        private void SetKeyboardRenderQueueToForeground()
        {
            if (keyboardObj == null)
            {
                return;
            }
            var ldRenderers = keyboardObj.GetComponentsInChildren<Renderer>(true);
            UpdateRenderQueue(ldRenderers, ForegroundRenderQueue);
        }

        private void RestoreKeyboardRenderQueue()
        {
            if (keyboardObj == null)
            {
                return;
            }
            var ldRenderers = keyboardObj.GetComponentsInChildren<Renderer>(true);
            RestoreRenderQueue(ldRenderers, originKeyboardRenderQueues);
        }

        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            // Every renderer with a shared material is given the same target queue. Renderers
            // without one are skipped.
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    // The table is cleared before this runs and each renderer appears once in the
                    // array, so Add meets no duplicate keys.
                    renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
                }
            }
        }

        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                // Renderers added after recording, or without a material, keep whatever queue they
                // currently have.
                if (renderQueues.ContainsKey(renderers[i]) && renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                }
            }
        }

        /// <summary>
        /// Kept as the fallback when no text material is found at instantiation. Otherwise it is
        /// replaced by the first text's queue, which is then applied to all texts on restore.
        /// </summary>
        int oriFontRenderQueue = 3000;
        private void SetKeyboardFontMaterialToForeground()
        {
            Debug.Log("[MultiLanguageKeyboardManager][SetKeyboardFontMaterialToForeground]");
            var fontTexts = keyboardObj.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
            foreach(var text in fontTexts)
            {
                if (text.fontSharedMaterial != null)
                {
                    // Each text's shared font material gets ForegroundRenderQueue + 5, which is
                    // 3105.
                    text.fontSharedMaterial.renderQueue = ForegroundRenderQueue + 5;
                }
            }
        }

        private void StoreKeyboardFontOriginalRenderQueue()
        {
            if (keyboardObj != null)
            {
                // The singular GetComponentInChildren records only the first TextMeshProUGUI
                // found, even if other texts use different queues.
                var fontTexts = keyboardObj.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
                if (fontTexts != null && fontTexts.fontSharedMaterial != null)
                {
                    oriFontRenderQueue = fontTexts.fontSharedMaterial.renderQueue;
                    Debug.Log(string.Format("[MultiLanguageKeyboardManager][StoreKeyboardFontOriginalRenderQueue] oriFontRenderQueue:{0}", oriFontRenderQueue));
                }
                else
                {
                    Debug.LogError("[MultiLanguageKeyboardManager][StoreKeyboardFontOriginalRenderQueue] Doesn't save render queue info because exception.");
                }
            }
            else
            {
                Debug.LogError("[MultiLanguageKeyboardManager][StoreKeyboardFontOriginalRenderQueue] Can't find keyboard object.");
            }
        }

        private void RestoreKeyboardFontRenderQueue()
        {
            Debug.Log(string.Format("[MultiLanguageKeyboardManager][RestoreKeyboardFontRenderQueue] oriFontRenderQueue:{0}", oriFontRenderQueue));
            // Every text, including inactive ones, is set to the single recorded queue.
            var fontTexts = keyboardObj.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
            foreach (var text in fontTexts)
            {
                if (text.fontSharedMaterial != null)
                {
                    text.fontSharedMaterial.renderQueue = oriFontRenderQueue;
                }
            }
        }

        #endregion

        #region Private Class
        /// <summary>
        /// Per-id record: the place tag that picks the button layout, the auto-clear flag, the
        /// callbacks registered again on each open, and the world pose saved when another id takes
        /// over the keyboard.
        /// </summary>
        class KeyboardBasedSettings
        {
            public CurrentKeyboardPlace currentKeyboardPlace;

            public bool autoClearInput = true;
            public int instanceID = -1;

            public Vector3 lastPosition = Vector3.zero;
            public Quaternion lastRotation = Quaternion.identity;

            public Action onCloseKeyboardBtnClickedCallback;
            public Action<MultiLanguageKeyboardBaseController.KeyType, string> onKeyboardFunctionKeyClcikedCallback;
            public Action<bool> onInputDirtyCallback;

            public EventHandler onKeyboardOpenedCallback;
            public EventHandler onKeyboardClosedCallback;
        }
        #endregion
    }
