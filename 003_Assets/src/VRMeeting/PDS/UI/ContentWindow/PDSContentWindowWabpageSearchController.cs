/*
 * Handles URL and keyword entry for a web page window, using the status bar title as the text
 * buffer. OnEditUrlClick and the non-viewer branch of OnKeywordClick open the shared in-room
 * keyboard, seed it, and route OUTPUT or ENTER through OnKeyPress. OnKeyPress writes the typed
 * text into the title and then searches. In non-VR mode, OnKeywordClick instead types straight
 * into the title key by key through OnViewerCanvasEnterKeyPressed. When that keyboard is closed
 * with its close button, the title saved beforehand is put back. OnSearchClick turns the title
 * into a URL, wrapping non-URL text as a search, and raises OnSearchBtnClicked.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.TimeUtils;
using System;
using System.Text.RegularExpressions;
using SelteRen;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowWabpageSearchController : MonoBehaviour
    {
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner = null;
        [SerializeField]
        private PDSStatusBarForWebPageWindowView statuBarView = null;
        [SerializeField]
        private PDSContentWindowWebPageMenuView menuView = null;

        /// <summary>
        /// Title saved when the non-VR keyboard opens, and restored by OnViewerCanvasKeyboardClose.
        /// </summary>
        private string viewerTempSearchText = "";

        public event EventHandler OnKeywordClicked;

        public event EventHandler<WebViewContentHandler.WebViewData> OnSearchBtnClicked;
        public event EventHandler OnSearchKeyboardClosed;

        private void OnDestroy()
        {
            // Closes the shared keyboard so it is not left open once this controller is destroyed.
            if (keyboardSpawner != null)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }
        }

        public void OnSearchClick()
        {
            Debug.Log("[PDSContentWindowWabpageSearchController::OnSearchClick]");
            string urlStr = statuBarView.GetTitleText();

            // Drops the one leading space that seeding can leave, so " example.com" becomes
            // "example.com".
            if(!string.IsNullOrEmpty(urlStr) && urlStr[0] == ' ')
            {
                urlStr = urlStr.Remove(0, 1);
            }

            // Text failing the URL pattern, such as "weather today", is turned into a search URL
            // by WebViewSettings.
            if (!IsValidURL(urlStr))
            {
                urlStr = WebViewSettings.GetSearchUrlWithKeyword(urlStr);
            }
            EventBus.TriggerEvent(new ClickEvent());
            var webPageData = new WebViewContentHandler.WebViewData(urlStr);
            OnSearchBtnClicked?.Invoke(this, webPageData);
        }

        public bool CheckURLValid(string source)
        {
            Uri uriResult;
            return Uri.TryCreate(source, UriKind.Absolute, out uriResult) && uriResult.Scheme == Uri.UriSchemeHttp;
        }

        bool IsValidURL(string URL)
        {
            // Allows an optional http or https prefix, a host with at least one dotted part, then
            // at least one further allowed character. For example "a.bc" and "example.com" match,
            // but "a.b", "localhost" and any text with a space do not.
            string Pattern = @"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$";
            Regex Rgx = new Regex(Pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
            return Rgx.IsMatch(URL);
        }

        public void OnEditUrlClick()
        {
            Debug.Log("[PDSContentWindowWabpageSearchController::OnEditUrlClick]");
            // The searching state is shown before the keyboard opens; OnKeyPress or
            // OnKeyboardClosed hides it again.
            menuView.ShowSearching(true);
            keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputTextFieldVisible(true);

            if (keyboardSpawner.IsCurrentKeyboardUsed())
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                string titleText = statuBarView.GetTitleText();
                // The current title is seeded only when it contains "http". An empty title, or a
                // plain keyword such as "news", starts the keyboard with a single space.
                if (string.IsNullOrEmpty(titleText))
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(" ");
                }
                else if (titleText.Contains("http"))
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(statuBarView.GetTitleText());
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(" ");
                }
                keyboardSpawner.keyboardClosed += OnKeyboardClosed;
            }

            // A keyboard that is in use but not enabled gets the close handling right away, so the
            // searching state and the subscription are cleared.
            if (keyboardSpawner.IsCurrentKeyboardUsed() &&
                !keyboardSpawner.IsKeyboardEnabled())
            {
                OnKeyboardClosed(null, null);
            }
        }

        public void OnKeywordClick()
        {
            Debug.Log("[PDSContentWindowWabpageSearchController::OnKeywordClick]");
            OnKeywordClicked?.Invoke(this, EventArgs.Empty);

            // This static flag is set in both modes, before the branch.
            WebViewKeyboardSpawnerImpl.EnablePopupKeyboardByInputField = true;
            if (VRSystem.instance.IsNonVRMode)
            {
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS); //2D browser run on curve UI need to set keyboard language type like this
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnViewerCanvasEnterKeyPressed);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                    // The non-VR path listens for the close button instead of keyboardClosed.
                    keyboardSpawner.AddOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
                }

                viewerTempSearchText = statuBarView.GetTitleText();   //when virtual keyboard is closed by close button, need to put the original url back.
                // The single space is the empty state that the backspace handler refuses to
                // delete.
                statuBarView.SetTitleText(" ");
                statuBarView.ReEnableTitleText();
                menuView.ShowSearching(true);
            }
            else
            {
                // The other branch seeds the keyboard with a single space and routes the result
                // through OnKeyPress.
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputTextFieldVisible(true);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
                menuView.ShowSearching(true);
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(" ");
                    keyboardSpawner.keyboardClosed += OnKeyboardClosed;
                }
            }

            if (keyboardSpawner.IsCurrentKeyboardUsed() &&
                !keyboardSpawner.IsKeyboardEnabled())
            {
                OnKeyboardClosed(null, null);
            }
        }

        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());

            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // The title must be written first, because OnSearchClick reads the URL back from
                // it.
                statuBarView.SetTitleText(text);
                keyboardSpawner.CloseInRoomKeyboard();
                OnSearchClick();
                menuView.ShowSearching(false);
                // Unsubscribes so a later close of the keyboard does not run OnKeyboardClosed for
                // this finished search.
                if (keyboardSpawner.IsCurrentKeyboardUsed())
                {
                    keyboardSpawner.keyboardClosed -= OnKeyboardClosed;
                }
            }
        }

        /// <summary>
        /// Called by the spawner's close event, or directly with null arguments from the click
        /// handlers.
        /// </summary>
        private void OnKeyboardClosed(object sender, EventArgs args)
        {
            Debug.Log("[PDSContentWindowWabpageSearchController::OnKeyboardClosed]");
            OnSearchKeyboardClosed?.Invoke(this, EventArgs.Empty);
            menuView.ShowSearching(false);
            if (keyboardSpawner.IsCurrentKeyboardUsed())
            {
                keyboardSpawner.keyboardClosed -= OnKeyboardClosed;
            }
        }

        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            //search type in curve UI keyboard is a non-real-time search. users should click ENTER and then search. 
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                // A lone space counts as empty, so backspace stops there: " ab" goes to " a", then
                // " ", and then stays.
                if (statuBarView.GetTitleText() == " ")
                {
                    Debug.Log("[PDSContentWindowWabpageSearchController::OnViewerCanvasEnterKeyPressed] Leaving one space can avoid incorrect curveui display when the text is empty. return");
                    return;
                }
                string titleTextNow = statuBarView.GetTitleText();

                // The length check keeps Remove from being called on an empty string.
                if (titleTextNow.Length > 0)
                { 
                    titleTextNow = titleTextNow.Remove(titleTextNow.Length - 1, 1);
                }

                statuBarView.SetTitleText(titleTextNow);

            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                string titleTextNow = statuBarView.GetTitleText();
                // Each typed character is appended straight to the title, so the title holds the
                // search text as it is typed.
                titleTextNow = titleTextNow + enterString;
                statuBarView.SetTitleText(titleTextNow);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // Only an exactly empty title blocks ENTER.
                if (statuBarView.GetTitleText() == "")
                {
                    return;
                }
                // Hides the searching state and closes the keyboard before OnSearchClick reads the
                // title.
                menuView.ShowSearching(false);
                keyboardSpawner.CloseInRoomKeyboard();
                OnSearchClick();
            }
        }

        private void OnViewerCanvasKeyboardClose()
        {
            Debug.Log("[PDSContentWindowWabpageSearchController::OnViewerCanvasKeyboardClose]");
            // The saved title is put back only while the menu still reports the searching state.
            if (menuView.IsRemindAndSearchingVisible())
            {
                statuBarView.SetTitleText(viewerTempSearchText);
            }

            OnSearchKeyboardClosed?.Invoke(this, EventArgs.Empty);
            menuView.ShowSearching(false);
            if (keyboardSpawner != null)
            {
                // The callback is removed so it runs once for each keyboard opened by
                // OnKeywordClick.
                keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
            }
        }
    }
}
