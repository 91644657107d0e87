using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.Menu
{
    // Keeps the state of one 3D menu button and which action its press runs.
    public class VRMeetingButtonController : MonoBehaviour
    {
        [SerializeField]
        private VRMeetingButton button;

        [SerializeField]
        private BtnBounceType btnBounceType = BtnBounceType.HandExit;

        /// <summary>
        /// Clicked is left only through SetBtnState. DisableIfNotClicked and EnableIfNotClicked
        /// never change a Clicked button.
        /// </summary>
        private BtnState btnState = BtnState.Normal;
        private UnityAction pressedAction;

        public BtnBounceType BtnBounceType
        {
            get { return btnBounceType; }
            set { btnBounceType = value; }
        }

        public BtnState CurrentBtnState
        {
            get { return btnState; }
        }

        private void Awake()
        {
            if (null == button)
            {
                // The search includes inactive children, so a hidden button is still wired.
                button = GetComponentInChildren<VRMeetingButton>(true);
            }
            if (null != button)
            {
                button.OnPressedEvent.AddListener(OnButtonPressed);
            }
        }

        private void OnDestroy()
        {
            if (null != button)
            {
                button.OnPressedEvent.RemoveListener(OnButtonPressed);
            }
        }

        public void SetBtnState(BtnState state)
        {
            btnState = state;
        }

        public void SetBtnState(BtnState state, UnityAction listener)
        {
            SetBtnState(state);
            // The listener replaces the previous one, so each press runs at most one action.
            SetPressedEventListener(listener);
        }

        public void SetPressedEventListener(UnityAction listener)
        {
            pressedAction = listener;
        }

        public void DisableIfNotClicked(UnityAction disabledListener)
        {
            if (btnState != BtnState.Clicked)
            {
                SetBtnState(BtnState.Disabled, disabledListener);
            }
        }

        public void EnableIfNotClicked(UnityAction listener)
        {
            if (btnState != BtnState.Clicked)
            {
                SetBtnState(BtnState.Normal, listener);
            }
        }

        private void OnButtonPressed()
        {
            // A press latches only from Normal and only with NoUnpress. The stored action below
            // runs in every state, Disabled included.
            if (btnBounceType == BtnBounceType.NoUnpress && btnState == BtnState.Normal)
            {
                btnState = BtnState.Clicked;
            }
            if (null != pressedAction)
            {
                pressedAction.Invoke();
            }
        }
    }
}
