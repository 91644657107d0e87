/*
 * Lets the user type a web address or search text on a virtual keyboard and submits it as a URL.
 * Text that matches the URL pattern is sent unchanged. Any other text becomes a Google search URL.
 * Submitting or cancelling raises events and destroys the object, and OnDestroy then unhooks the
 * keyboard and closes the menu.
 */
namespace VRMeeting.Menu
{
    using System;
    using System.Text.RegularExpressions;
    using CommonComponent;
    using UnityEngine;
    using UnityEngine.Android;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using VRMeeting.CommonComponents.AppLauncher;
    using VRMeeting.Events;
    using VRMeeting.Events.UI;

    public class WwwSearchController : MenuController
    {
        [SerializeField]
        private GameObject keyboardObj;
        private WwwSearchView wwwSearchView;
        private KeyboardMenuController keyboardController;

        /// <summary>
        /// Set only through SetIsCallFromBookMarkMenu and reported in the cancel event.
        /// </summary>
        bool isCallFromBookMarkMenu = false;


        private void Start()
        {
            // Relies on CreateMenuModel having already set keyboardController. CreateMenuModel in
            // turn needs the view from SetMenuView.
            keyboardController.SetKeyPressCallback(OnKeyPress);
            wwwSearchView.ChangeLanguage();
            this.Open(null);
        }

        protected override void SetMenuView(MenuView view)
        {
            this.wwwSearchView = view as WwwSearchView;
        }

        protected override void CreateMenuModel()
        {
            keyboardController = keyboardObj.GetComponent<KeyboardMenuController>();
            this.wwwSearchView.CreateCancelBtn(OnCancelClick, OnInactiveBtnClick);
        }

        private void OnDestroy()
        {
            keyboardController.SetKeyPressCallback(null);
            keyboardObj.SetActive(false);
            this.Close(null);
        }

        public void SetIsCallFromBookMarkMenu()
        {
            isCallFromBookMarkMenu = true;
        }

        public void OnSearchClick()
        {
            Debug.Log("WwwSearchController::OnSearchClick");
            string inputText = wwwSearchView.GetUrlText();

            // 判斷使用者輸入的字串是否為網頁網址，若否則改為搜尋內容
            if (!IsValidURL(inputText))
            {
                inputText = "https://www.google.com.tw/search?q=" + Uri.EscapeDataString(inputText);
            }

            EventBus.TriggerEvent<ClickEvent>(new ClickEvent());
            EventBus.TriggerEvent<WwwSearchUrlEvent>(new WwwSearchUrlEvent(inputText));
			// Destroying the object triggers OnDestroy, which hides the keyboard and closes the
			// menu.
			Destroy(gameObject);
        }

        public bool CheckURLValid(string source)
        {
            Uri uriResult;
            // Accepts only absolute URIs with the plain http scheme, so an https address returns
            // false.
            return Uri.TryCreate(source, UriKind.Absolute, out uriResult)
                   && uriResult.Scheme == Uri.UriSchemeHttp;
        }

        private bool IsValidURL(string URL)
        {
            string Pattern = "^(?:http(s)?:\\/\\/)?[\\w.-]+(?:\\.[\\w\\.-]+)+[\\w\\-\\._~:/?#[\\]@!\\$&'\\(\\)\\*\\+,;=.]+$";
            Regex Rgx = new Regex(Pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return Rgx.IsMatch(URL);
        }

        public void OnUrlClick()
        {
            Debug.Log("WwwSearchController::OnUrlClick");
            EventBus.TriggerEvent<ClickEvent>(new ClickEvent());
            wwwSearchView.GetUrlText();
            keyboardObj.SetActive(true);
        }

        private void OnKeyPress(KeyboardMenuController.KeyType type, string text)
        {
            CommonComponent.EventBus.TriggerEvent<ClickEvent>(new ClickEvent());
            // Shows the keyboard's whole current input rather than the single key's text.
            wwwSearchView.SetUrlText(keyboardController.CurrentInputString);
            if (type == KeyboardMenuController.KeyType.ENTER)
            {
                // The keyboard is hidden first, then the text is submitted exactly as the search
                // button would submit it.
                keyboardObj.SetActive(false);
                OnSearchClick();
            }
        }

        public void OnCancelClick()
        {
            Debug.Log("WwwSearchController::OnCancelClick");
            EventBus.TriggerEvent<ClickEvent>(new ClickEvent());
            EventBus.TriggerEvent<WwwSearchCancelEvent>(new WwwSearchCancelEvent(isCallFromBookMarkMenu));
            Destroy(gameObject);
        }

        public void OnInactiveBtnClick()
        {
            Debug.Log("WwwSearchController::OnInactiveBtnClick");
            EventBus.TriggerEvent<NonselectableEvent>(new NonselectableEvent());
        }
    }
}
