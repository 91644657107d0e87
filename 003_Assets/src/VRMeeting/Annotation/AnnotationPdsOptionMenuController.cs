/*
 * Links the annotation option menu to the event bus. It subscribes to the language-code reply in
 * Awake and sends the request in Start, and the reply sets the view's default language. Enabling
 * and disabling the menu report focus gain and loss, keyed by the game object's name. The close
 * button posts a close event.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.UI;
using VRPrototype.VoiceRecognition.Definitions;
using VRMeeting.Events.Annotation;

namespace VRMeeting.Annotation
{
    /// <summary>
    /// This is to control the annotation option panel
    /// </summary>
    public class AnnotationPdsOptionMenuController : MonoBehaviour
    {
        [SerializeField]
        private AnnotationPdsOptionMenuView menuView;

        private void Awake()
        {
            Debug.Log("[AnnotationPdsOptionMenuController][Awake]");
            // Registered in Awake, before Start sends the request below, so the handler is already
            // listening when the reply comes.
            EventBus.StartListeningEvent<AnnotationReturnsLangCodeEvent>(this.OnAnnotationReturnsLangCodeEvent);
        }

        private void Start()
        {
            Debug.Log("[AnnotationPdsOptionMenuController][Start]");
            EventBus.TriggerEvent<PDSAnnotationOptionMenuRetrieveLangCodeEvent>(new PDSAnnotationOptionMenuRetrieveLangCodeEvent());
        }

        private void OnEnable()
        {
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(this.gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(this.gameObject.name));
        }

        private void OnDestroy()
        {
            Debug.Log("[AnnotationPdsOptionMenuController][OnDestroy]");
            // Paired with Awake rather than OnDisable, so the menu keeps receiving language
            // replies while it is disabled.
            EventBus.StopListeningEvent<AnnotationReturnsLangCodeEvent>(this.OnAnnotationReturnsLangCodeEvent);
        }

        private void OnAnnotationReturnsLangCodeEvent(AnnotationReturnsLangCodeEvent inEvent)
        {
            Debug.Log("[AnnotationPdsOptionMenuController][OnAnnotationReturnsLangCodeEvent] lang code : " + inEvent.langCode);
            this.menuView.SetupDefaultLanguage(inEvent.langCode);
        }

        public void OnCloseBtnPressUp()
        {
            // The close event always names the right hand.
            EventBus.TriggerEvent<PDSCloseAnnotationOptionMenuEvent>(new PDSCloseAnnotationOptionMenuEvent(Hand.RIGHT));
        }
    }
}
