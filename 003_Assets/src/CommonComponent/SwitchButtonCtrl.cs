using System;
using UnityEngine;
using UnityEngine.UI;

namespace CommonComponent
{
    /// <summary>
    /// On/off switch: one button that flips the state, with a look for each state.
    /// </summary>
    public class SwitchButtonCtrl : MonoBehaviour
    {
        [SerializeField] private Button switchBtn = null;
        [SerializeField] private GameObject enableStateObj = null;
        [SerializeField] private GameObject disableStateObj = null;
        /// <summary>
        /// Starting state as set in the inspector; Awake applies its look before any click.
        /// </summary>
        [SerializeField] private bool isSwitchToEnable = false;

        /// <summary> Called with the new state when the user flips the switch. </summary>
        public Action<bool> OnBtnClick;

        public bool IsSwitchToEnable
        {
            get
            {
                return isSwitchToEnable;
            }
        }

        private void Awake()
        {
            if (switchBtn != null)
            {
                switchBtn.onClick.AddListener(OnSwitchBtnClick);
            }
            // Applies the look of the serialized state, so the right state object shows before the
            // first click or SetDefaultValue.
            UpdateView();
        }

        private void OnDestroy()
        {
            if (switchBtn != null)
            {
                // Unhooks the handler so the button holds no reference to this destroyed
                // component.
                switchBtn.onClick.RemoveListener(OnSwitchBtnClick);
            }
        }

        /// <summary>
        /// Set the state without raising OnBtnClick.
        /// </summary>
        public void SetDefaultValue(bool isEnable)
        {
            isSwitchToEnable = isEnable;
            UpdateView();
        }

        /// <summary>
        /// Only changes whether the button can be clicked; the state and its look stay as they are.
        /// </summary>
        public void SetAllButtonEnable(bool isEnable)
        {
            if (switchBtn != null)
            {
                switchBtn.interactable = isEnable;
            }
        }

        private void OnSwitchBtnClick()
        {
            // Flip and redraw before raising OnBtnClick, so listeners already see the new value in
            // IsSwitchToEnable and on screen.
            isSwitchToEnable = !isSwitchToEnable;
            UpdateView();
            OnBtnClick?.Invoke(isSwitchToEnable);
        }

        private void UpdateView()
        {
            if (enableStateObj != null)
            {
                enableStateObj.SetActive(isSwitchToEnable);
            }

            if (disableStateObj != null)
            {
                disableStateObj.SetActive(!isSwitchToEnable);
            }
        }
    }
}
