/*
 * Turns a language choice into a call to one callback set by the owner. Each button handler passes
 * a fixed language code to OnLanguageSelected, and a LanguageSelectEvent arriving on the EventBus
 * takes the same path. While the menu object is enabled, it announces focus, listens for those
 * events and refreshes its view's localized text. Disabling it announces loss of focus and stops
 * listening. OnEnable uses the view stored by SetMenuView, so that view must be set before the
 * object is enabled.
 */
using CommonComponent;
using UnityEngine.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    public class NewLobbyLanguageSelectionMenuController : MenuController
    {
        private NewLobbyLanguageSelectionMenuView languageSelectionMenuView;
        private UnityAction<string> languageSelectedCallback;
        /// <summary>
        /// Whoever opens this menu assigns this callback to receive the chosen code, for example
        /// "fr-FR".
        /// </summary>
        public UnityAction<string> LanguageSelectedCallback
        {
            get
            {
                return languageSelectedCallback;
            }
            set
            {
                languageSelectedCallback = value;
            }
        }

        protected override void SetMenuView(MenuView view)
        {
            // The "as" cast yields null when the view is some other MenuView type, and OnEnable
            // would then throw when it refreshes the view's text.
            languageSelectionMenuView = view as NewLobbyLanguageSelectionMenuView; ;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));
            // Subscribing here and unsubscribing in OnDisable with the same method keeps events
            // from reaching this menu while it is inactive.
            EventBus.StartListeningEvent<LanguageSelectEvent>(OnReceiveLanguageSelectedEvent);
            // Refreshing on each enable picks up the current language's strings for the title and
            // subtitle.
            languageSelectionMenuView.ChangeLanguage();
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
            EventBus.StopListeningEvent<LanguageSelectEvent>(OnReceiveLanguageSelectedEvent);
        }

        public void OnLanguageSelected(string languageCodeStr)
        {
            // With no callback assigned, a selection is dropped without any effect.
            if (null != languageSelectedCallback)
            {
                languageSelectedCallback(languageCodeStr);
            }
        }

        public void OnEnglishSelected()
        {
            OnLanguageSelected("en-US");
        }

        public void OnZhTwSelected()
        {
            OnLanguageSelected("zh-TW");
        }

        public void OnZhCNSelected()
        {
            OnLanguageSelected("zh-CN");
        }

        public void OnFrFrSelected()
        {
            OnLanguageSelected("fr-FR");
        }

        public void OnDeDeSelected()
        {
            OnLanguageSelected("de-DE");
        }

        public void OnJaJpSelected()
        {
            OnLanguageSelected("ja-JP");
        }

        public void OnKoKRSelected()
        {
            OnLanguageSelected("ko-KR");
        }

        public void OnRuRuSelected()
        {
            OnLanguageSelected("ru-RU");
        }


        public void OnCsCzSelected()
        {
            OnLanguageSelected("cs-CZ");
        }

        public void OnDaDkSelected()
        {
            OnLanguageSelected("da-DK");
        }

        public void OnNlNlSelected()
        {
            OnLanguageSelected("nl-NL");
        }

        public void OnFiFiSelected()
        {
            OnLanguageSelected("fi-FI");
        }

        public void OnItItSelected()
        {
            OnLanguageSelected("it-IT");
        }

        /// <summary>
        /// Unlike most handlers, this one passes a bare language code with no region part.
        /// </summary>
        public void OnNoSelected()
        {
            OnLanguageSelected("no");
        }

        public void OnPlPlSelected()
        {
            OnLanguageSelected("pl-PL");
        }

        public void OnEsEsSelected()
        {
            OnLanguageSelected("es-ES");
        }

        /// <summary>
        /// Both "es" and "es-ES" exist as separate choices, so the receiver gets different strings
        /// depending on which button was used.
        /// </summary>
        public void OnEsSelected()
        {
            OnLanguageSelected("es");
        }

        public void OnSvSeSelected()
        {
            OnLanguageSelected("sv-SE");
        }

        /// <summary>
        /// Event-driven selections reach the owner through the same callback as button clicks.
        /// </summary>
        private void OnReceiveLanguageSelectedEvent(LanguageSelectEvent nowEvent)
        {
            OnLanguageSelected(nowEvent.langCode);
        }
    }
}
