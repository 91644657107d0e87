/*
 * Switches a portal button between its normal and pressed objects and coordinates with other
 * switchers through EventBus. A click on the normal button goes through only while canOpenPortal
 * is true. It then broadcasts this GameObject's instance ID, and every other listening switcher
 * returns to normal. A portal-closed event returns every switcher to normal, and a server
 * open-by-UI event presses the switcher whose helper tag matches. The three subscriptions exist
 * only while the component is enabled.
 */
using VRMeeting.Altatro.Events;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    public class AltatroOpenSuperAppPortalBtnSwitcher : AltatroInteractBtnSwitcher
    {
        /// <summary>
        /// For custom scene open portal UI
        /// </summary>
        private bool canOpenPortal = false;
        public bool CanOpenPortal
        {
            get => canOpenPortal; 
            set => canOpenPortal = value; 
        }

        /// <summary>
        /// Replaces the base OnEnable without calling it.
        /// </summary>
        protected override void OnEnable()
        {
            EventBus.StartListeningEvent<AltatroOpenSuperAppPortalBtnSwitchToPressedEvent>(OnAltatroOpenSuperAppPortalBtnSwitchToPressedEvent);

            EventBus.StartListeningEvent<AltatroInformBtnsPortalClosedEvent>(OnAltatroInformBtnsPortalClosedEvent);

            EventBus.StartListeningEvent<AltatroGotServerOpenPortalByUiEvent>(OnAltatroGotServerOpenPortalByUiEvent);
        }

        protected override void OnDisable()
        {
            EventBus.StopListeningEvent<AltatroOpenSuperAppPortalBtnSwitchToPressedEvent>(OnAltatroOpenSuperAppPortalBtnSwitchToPressedEvent);

            EventBus.StopListeningEvent<AltatroInformBtnsPortalClosedEvent>(OnAltatroInformBtnsPortalClosedEvent);

            EventBus.StopListeningEvent<AltatroGotServerOpenPortalByUiEvent>(OnAltatroGotServerOpenPortalByUiEvent);
        }

        public override void OnNormalBtnClicked()
        {
            Debug.Log("[AltatroOpenSuperAppPortalBtnSwitcher][OnNormalBtnClicked][Enter] canOpenPortal: " + canOpenPortal);

            // When the flag is false, the base handler is not called, so the visible state does
            // not change and no event is sent.
            if (canOpenPortal)
            {
                base.OnNormalBtnClicked();

                // Raised after this switcher changes its own state. The sender also receives the
                // event but skips it by comparing IDs.
                EventBus.TriggerEvent(new AltatroOpenSuperAppPortalBtnSwitchToPressedEvent(gameObject.GetInstanceID()));
            }

            Debug.Log("[AltatroOpenSuperAppPortalBtnSwitcher][OnNormalBtnClicked][Leave]");
        }

        public override void OnPressedBtnClicked()
        {
            Debug.Log("[AltatroOpenSuperAppPortalBtnSwitcher][OnPressedBtnClicked][Enter]");

            // Pressed clicks are always forwarded, without checking canOpenPortal.
            base.OnPressedBtnClicked();

            Debug.Log("[AltatroOpenSuperAppPortalBtnSwitcher][OnPressedBtnClicked][Leave]");
        }

        private void OnAltatroOpenSuperAppPortalBtnSwitchToPressedEvent(AltatroOpenSuperAppPortalBtnSwitchToPressedEvent inEvent)
        {
            // Every switcher except the sender shows normal and hides pressed.
            if (gameObject.GetInstanceID() != inEvent.gameObjectId)
            {
                if (null != normalBtn)
                {
                    normalBtn.gameObject.SetActive(true);
                }
                if (null != pressedBtn)
                {
                    pressedBtn.gameObject.SetActive(false);
                }
            }
        }

        private void OnAltatroInformBtnsPortalClosedEvent(AltatroInformBtnsPortalClosedEvent inEvent)
        {
            Debug.Log("[AltatroOpenSuperAppPortalBtnSwitcher][OnAltatroInformBtnsPortalClosedEvent] btn : " + gameObject.name);

            // Resets every listening switcher, whatever its tag or previous state.
            if (null != normalBtn)
            {
                normalBtn.gameObject.SetActive(true);
            }
            if (null != pressedBtn)
            {
                pressedBtn.gameObject.SetActive(false);
            }
        }

        private void OnAltatroGotServerOpenPortalByUiEvent(AltatroGotServerOpenPortalByUiEvent inEvent)
        {
            if (null != normalBtn)
            {
                // The tag comes from a helper on the normal button's GameObject. An empty tag
                // never matches.
                AltatroOpenSuperAppPortalUiHelper helper = normalBtn.GetComponent<AltatroOpenSuperAppPortalUiHelper>();
                if(null != helper
                    && !string.IsNullOrEmpty(helper.GetOpenByUi()) && helper.GetOpenByUi() == inEvent.OpenedByUi)
                {
                    // Both changes are skipped when there is no pressed object, so the normal
                    // button is never hidden without a replacement.
                    if(null != pressedBtn)
                    {
                        normalBtn.gameObject.SetActive(false);
                        pressedBtn.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
