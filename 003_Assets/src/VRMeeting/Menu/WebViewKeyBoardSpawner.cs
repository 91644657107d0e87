/*
 * Connects web views to the shared in-room multilanguage keyboard. WebViewKeyboardSpawnerImpl
 * wraps a BaseKeyBoardSpawner and listens to web view events on the EventBus between OnEnable and
 * OnDisable. It opens or closes the keyboard when a page element becomes editable or a
 * keyboard-show event arrives, and turns keyboard key types into typed text or key presses on the
 * active web view. When the URL textbox is focused, the keyboard's callbacks go to the focus event
 * instead. The keyboard manager is a single shared instance, so several paths only touch it when
 * spawner.IsCurrentKeyboardUsed. WebViewLoginKeyboardSpawnerImpl hides the voice and settings
 * buttons and adds a click on the page after OUTPUT or ENTER.
 */
using UnityEngine;
using VRMeeting.Events.WebView;
using CommonComponent;
using SelteRen;
using UnityEngine.Events;
using System;

namespace VRMeeting.Menu {

    /// <summary>
    /// This keyboard spawner is an empty shell for PC platform, which does not use any keyboard.
    /// </summary>
    public class WebViewKeyBoardSpawner : BaseKeyBoardSpawner
    {
        /// <summary>
        /// Does nothing here; subclasses can override it to hook a web view's editable-field
        /// changes.
        /// </summary>
        public virtual void SetWebViewEditable(WebView webView) { }
    }
    public class WebViewKeyboardSpawnerImpl
    {

        /// <summary>
        /// Static, so it applies to every instance. When false, page fields no longer open or close
        /// the keyboard, but WebViewKeyboardShowEvent still toggles it.
        /// </summary>
        public static bool EnablePopupKeyboardByInputField = true;

        /// <summary>
        /// Decides how OnKeyPress types an OUTPUT key. It is set when the keyboard opens and
        /// cleared by SetKeyboardCallback.
        /// </summary>
        protected bool isPasswordMode;
        /// <summary>
        /// Tracks whether this instance believes the keyboard is open. Show events flip it,
        /// editable changes overwrite it, and SetKeyboardToCloseState clears it.
        /// </summary>
        protected bool isKeyboardShow;
        protected bool isTextArea;
        protected BaseKeyBoardSpawner spawner;
        public WebViewKeyboardSpawnerImpl(BaseKeyBoardSpawner spawner)
        {
            this.spawner = spawner;
            Debug.Log("[WebViewKeyboardSpawnerImpl]-- constructor");
        }

        /// <summary>
        /// Must be paired with OnDisable. Removal works because the same method-group handlers are
        /// passed again.
        /// </summary>
        public void OnEnable()
        {
            Debug.Log("[WebViewKeyboardSpawnerImpl::OnEnable]");
            EventBus.StartListeningEvent<WebViewKeyboardShowEvent>(OnKeyboardShow);
            EventBus.StartListeningEvent<UrlTextboxFocusEvent>(OnUrlTextboxFocus);
            EventBus.StartListeningEvent<UrlTextboxClickedEvent>(OnUrlTextboxClicked);
            EventBus.StartListeningEvent<WebViewActiveEvent>(OnWebViewActive);
            EventBus.StartListeningEvent<WebViewWindowStatusEvent>(OnWebViewWindowStatus);
        }

    

        public void OnDisable()
        {
            Debug.Log("[WebViewKeyboardSpawnerImpl::OnDisable]");
            EventBus.StopListeningEvent<WebViewKeyboardShowEvent>(OnKeyboardShow);
            EventBus.StopListeningEvent<UrlTextboxFocusEvent>(OnUrlTextboxFocus);
            EventBus.StopListeningEvent<UrlTextboxClickedEvent>(OnUrlTextboxClicked);
            EventBus.StopListeningEvent<WebViewActiveEvent>(OnWebViewActive);
            EventBus.StopListeningEvent<WebViewWindowStatusEvent>(OnWebViewWindowStatus);
        }

        /// <summary>
        /// Lets the owner sync state after closing the keyboard elsewhere, so the next show event
        /// opens the keyboard instead of closing it.
        /// </summary>
        public void SetKeyboardToCloseState()
        {
            isKeyboardShow = false;
        }

        /// <summary>
        /// Applies only while this spawner holds the shared keyboard. It resets to non-password
        /// mode, routes keys to OnKeyPress, and clears the text.
        /// </summary>
        public void SetKeyboardCallback()
        {
            if (!spawner.IsCurrentKeyboardUsed())
            {
                Debug.LogFormat("[WebViewKeyboardSpawnerImpl::SetKeyboardCallback] Do not have keyboard control rights for id {0}.",
                    spawner.gameObject.GetInstanceID());
                return;
            }
            Debug.LogFormat("[WebViewKeyboardSpawnerImpl::SetKeyboardCallback] Set callback to keyboard id {0}.",
                spawner.gameObject.GetInstanceID());
            isPasswordMode = false;
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(isPasswordMode);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
            ChangeKeyboardSettings();
        }

        /// <summary>
        /// Hook run after the keyboard has been configured. The base version does nothing.
        /// </summary>
        protected virtual void ChangeKeyboardSettings()
        {
        }

        private void OnKeyboardShow(WebViewKeyboardShowEvent theEvent)
        {
            Debug.Log("[WebViewKeyboardSpawnerImpl::OnKeyboardShow] isPassword:" + theEvent.isPassword);
            // Each event toggles the keyboard, so two events in a row open and then close it. The
            // event's isPassword matters only on the opening call.
            isKeyboardShow = !isKeyboardShow;
            OpenCloseKeyboard(isKeyboardShow,
                              theEvent.isPassword);
        }

        /// <summary>
        /// Registered on web views as their editable-changed callback.
        /// </summary>
        private void OnWebViewEditableChange(string nodeId, bool isEditable, bool isPassword)
        {
            Debug.Log("[WebViewKeyboardSpawnerImpl::OnWebViewEditableChange] " + nodeId + " " + isEditable + " " + isPassword);
            if (!EnablePopupKeyboardByInputField)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnWebViewEditableChange] EnablePopupKeyboardByInputField is false , don't popup");
                return;
            }
            // True when the node id contains "TEXTAREA" in any letter case.
            isTextArea = (nodeId.IndexOf("TEXTAREA", StringComparison.CurrentCultureIgnoreCase) >= 0);
            // Sets rather than toggles, so the tracked state matches the page's focus.
            isKeyboardShow = isEditable;
            OpenCloseKeyboard(isEditable, isPassword);
        }

        /// <summary>
        /// Opening creates or reopens the keyboard before configuring it. Non-VR mode uses the
        /// viewer-canvas layout with OnViewerCanvasEnterKeyPressed and forced focus. VR mode uses
        /// English with the input field and private text hidden. Closing resets the shared manager
        /// only if this spawner holds it, but always calls CloseInRoomKeyboard.
        /// </summary>
        protected void OpenCloseKeyboard(bool bShow, bool isPassword)
        {
            Debug.Log(string.Format("[WebViewKeyboardSpawnerImpl::OpenCloseKeyboard] bShow:{0}, isPassword:{1}", bShow, isPassword));
            if (bShow)
            {
                spawner.CreateOrReOpenInRoomKeyboard(null);
                isPasswordMode = isPassword;
                if (VRSystem.instance.IsNonVRMode)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnViewerCanvasEnterKeyPressed);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetForceFocusInputActive(true);
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.ENG);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(isPasswordMode);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivateTextVisible(false);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputTextFieldVisible(false);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                }
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                ChangeKeyboardSettings();


            }
            else
            {
                if (spawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(null);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetForceFocusInputActive(false);
                    }
                }
                spawner.CloseInRoomKeyboard();
            }
        }

        private void OnWebViewActive(WebViewActiveEvent eventArg)
        {

            // Looks up the meeting web view controller by its fixed id. If none is registered, the
            // event is ignored.
            VRMeetingWebViewController controller = (VRMeetingWebViewController)IWebViewController.GetWebViewControllerById(VRMeetingWebViewController.VRmeetingWebViewId);
            if (controller == null)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl] VRMeetingWebViewController NULL, return");
                return;
            }
            WebView webView = controller.GetWebView();



            // Only the share owner gets keyboard input from page fields. On disable, or for
            // non-owners, the keyboard is closed and the editable callback is unhooked.
            if (!controller.IsShareOwner() || (eventArg.isEnabled == false))
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnWebViewActive] false or not shareOwner");
                if (spawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                }
                spawner.CloseInRoomKeyboard();
                webView.RemoveEditableChanged(OnWebViewEditableChange);
                return;
            }
            webView.AddEditableChanged(OnWebViewEditableChange);
        }

        private void OnWebViewWindowStatus(WebViewWindowStatusEvent eventArg)
        {
            // Only newly created windows are hooked. Other status events change nothing.
            if (eventArg.isCreate)
            {
                eventArg.webView.AddEditableChanged(OnWebViewEditableChange);
            }
        }

        public void SetWebViewEditable(WebView webView)
        {
            // A null web view is ignored.
            if (webView != null)
            {
                webView.AddEditableChanged(OnWebViewEditableChange);
            }
        }
        private void OnUrlTextboxClicked(UrlTextboxClickedEvent eventArg)
        {
            // Clicking the URL textbox drops both callbacks if this spawner holds the keyboard,
            // and always closes the keyboard.
            if (spawner.IsCurrentKeyboardUsed())
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(null);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(null);
            }
            spawner.CloseInRoomKeyboard();
        }

        private void OnUrlTextboxFocus(UrlTextboxFocusEvent eventArg)
        {
            Debug.Log(string.Format("[WebViewKeyboardSpawnerImpl::OnUrlTextboxFocus] {0}, {1}",
                                    eventArg.isFocus, eventArg.url));
            // On focus, the keyboard starts with the current URL, and both callbacks go to the
            // event's handlers. On blur, the callbacks are removed but the keyboard is not closed
            // here.
            if (eventArg.isFocus)
            {

                spawner.CreateOrReOpenInRoomKeyboard(null);

                if (spawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(eventArg.url);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(eventArg.inputStringChangedCb);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(eventArg.keyPressCb);
                    ChangeKeyboardSettings();
                }
            }
            else
            {
                if (spawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(null);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(null);
                }
            }
        }

        /// <summary>
        /// Every key first focuses the active web view. CHARACTER and SPACE type the given text.
        /// OUTPUT types the given text in normal mode, or the manager's full current text in
        /// password mode. DELETE, ENTER, the arrows and ESC become key presses, and any other type
        /// is ignored.
        /// </summary>
        protected virtual void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            var webView = WebViewActionsController.ActiveWebView;
            webView.Focus();
            if (type == MultiLanguageKeyboardBaseController.KeyType.CHARACTER)
            {
                webView.TypeText(text);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.SPACE)
            {
                webView.TypeText(text);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                webView.PressKey(KeyCode.Backspace);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
				if (!isPasswordMode)
				{
	                webView.TypeText(text);
	            }

                if (isPasswordMode)
                {
                    var resultText = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();
                    webView.TypeText(resultText);
                }
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                webView.PressKey(KeyCode.Return);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.LEFTARROW)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnKeyPress] LEFTARROW");
                webView.PressKey(KeyCode.LeftArrow);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.RIGHTARROW)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnKeyPress] RIGHTARROW");
                webView.PressKey(KeyCode.RightArrow);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.UPARROW)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnKeyPress] UPARROW");
                webView.PressKey(KeyCode.UpArrow);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.DOWNARROW)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnKeyPress] DOWNARROW");
                webView.PressKey(KeyCode.DownArrow);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ESC)
            {
                Debug.Log("[WebViewKeyboardSpawnerImpl::OnKeyPress] ESC");
                webView.PressKey(KeyCode.Escape);
            }
        }

        /// <summary>
        /// Used only in non-VR mode. It handles BACKSPACE, CHARACTER and ENTER, and ignores all
        /// other key types.
        /// </summary>
        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            WebView webView = WebViewActionsController.ActiveWebView;
            webView.Focus();
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                webView.PressKey(KeyCode.Backspace);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHARACTER)
            {
                webView.TypeText(enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                webView.PressKey(KeyCode.Return);
            }
        }
    }

    public class WebViewLoginKeyboardSpawnerImpl : WebViewKeyboardSpawnerImpl
    {
        public WebViewLoginKeyboardSpawnerImpl(BaseKeyBoardSpawner spawner) : base(spawner)
        {

        }

        /// <summary>
        /// Runs on each keyboard configuration, so the voice and settings buttons stay disabled
        /// every time the keyboard reopens.
        /// </summary>
        protected override void ChangeKeyboardSettings()
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetVoiceBtnEnabled(false);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);

        }

        protected override void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Base handling runs first. For OUTPUT and ENTER, the login variant then clicks the
            // active web view at normalized point (0.5, 0.98).
            base.OnKeyPress(type, text);
            var activeWebView = WebViewActionsController.ActiveWebView;
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
                activeWebView.Click(new Vector2(0.5f, 0.98f));
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
                activeWebView.Click(new Vector2(0.5f, 0.98f));
        }
    }
}
