using CommonComponent;
using UnityEngine;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Base of the new lobby panels: while enabled, each panel hears the lobby's button clicks and the lobby's initial-UI call.
    /// </summary>
    public abstract class NewLobbyBaseController : MonoBehaviour
    {
        /// <summary>
        /// The bus subscriptions exist only while the panel is enabled, so a disabled panel ignores
        /// lobby clicks and initial-UI calls.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<NewLobbyInitialUIEvent>(OnNewlobbyInitialUI);
            EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>(OnNewlobbyBtnClicked);
            // The subclass hook runs after the base subscriptions are in place.
            OnEnabled();
        }

        private void OnDisable()
        {
            // This must remove exactly the handlers added in OnEnable, or the bus keeps calling a
            // disabled panel.
            EventBus.StopListeningEvent<NewLobbyInitialUIEvent>(OnNewlobbyInitialUI);
            EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>(OnNewlobbyBtnClicked);
            OnDisabled();
        }

        protected abstract void OnEnabled();

        protected abstract void OnDisabled();

        protected abstract void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent);

        protected abstract void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent);
    }
}
