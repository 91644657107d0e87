using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Panel
{
    /// <summary>
    /// View of a panel button on the right wedge of the sync menu: the selected board, the enabled and
    /// prohibited looks, the hit target and the labels.
    /// </summary>
    public class PDSIPanelButtonMenuView : MenuView
    {
        [SerializeField]
        protected GameObject selectedBoard = null;
        [SerializeField]
        protected GameObject enabledRoot = null;
        [SerializeField]
        protected GameObject prohibitedMark = null;
        [SerializeField]
        protected Collider panelButtonCollider = null;
        [SerializeField]
        protected TextMeshProUGUI panelLabel = null;
        [SerializeField]
        protected TextMeshProUGUI reachMaxCapacityLabel = null;

        /// <summary>
        /// The hit target is on only when the panel is enabled and not prohibited. Both flags are
        /// stored so either setter can recompute it.
        /// </summary>
        private bool isPanelEnabled = true;
        private bool isPanelProhibited = false;

        public bool IsBoardSelected { get; private set; }

        public virtual void SetBoardSelected(bool inSelected)
        {
            IsBoardSelected = inSelected;
            // Every serialized part is optional. A missing part is skipped, but the state is still
            // recorded.
            if (null != selectedBoard)
            {
                selectedBoard.SetActive(inSelected);
            }
        }

        public virtual void SetPanelEnabled(bool inEnabled)
        {
            isPanelEnabled = inEnabled;
            if (null != enabledRoot)
            {
                enabledRoot.SetActive(inEnabled);
            }
            SetPanelHitTargetEnabled(isPanelEnabled && !isPanelProhibited);
        }

        public virtual void SetPanelProhibited(bool inProhibited)
        {
            isPanelProhibited = inProhibited;
            if (null != prohibitedMark)
            {
                prohibitedMark.SetActive(inProhibited);
            }
            SetPanelHitTargetEnabled(isPanelEnabled && !isPanelProhibited);
        }

        /// <summary>
        /// Calling this directly bypasses the enabled and prohibited flags. The next
        /// SetPanelEnabled or SetPanelProhibited call overwrites the result.
        /// </summary>
        public virtual void SetPanelHitTargetEnabled(bool inEnabled)
        {
            if (null != panelButtonCollider)
            {
                panelButtonCollider.enabled = inEnabled;
            }
        }

        /// <summary>
        /// Takes a localization key, not display text. The shown text is whatever LanguageManager
        /// returns for that key.
        /// </summary>
        public virtual void ChangePanelLabelLanguage(string inStringKey)
        {
            if (null != panelLabel)
            {
                panelLabel.text = LanguageManager.Instance.GetTextValue(inStringKey);
            }
        }

        public virtual void ChangeReachMaxCapacityLabelLanguage(string inStringKey)
        {
            if (null != reachMaxCapacityLabel)
            {
                reachMaxCapacityLabel.text = LanguageManager.Instance.GetTextValue(inStringKey);
            }
        }
    }
}
