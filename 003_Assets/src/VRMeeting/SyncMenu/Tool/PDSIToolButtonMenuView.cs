using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    /// <summary>
    /// View of a tool button on the left wedge of the sync menu: the board that shows the tool is selected,
    /// the prohibited look (host locked the tool), the option button and the label.
    /// </summary>
    public class PDSIToolButtonMenuView : MenuView
    {
        [SerializeField]
        protected GameObject selectedBoard = null;
        [SerializeField]
        protected GameObject prohibitedMark = null;
        [SerializeField]
        protected GameObject optionToolButton = null;
        [SerializeField]
        protected Collider toolButtonCollider = null;
        [SerializeField]
        protected TextMeshProUGUI toolLabel = null;

        /// <summary>
        /// Kept even when selectedBoard is not assigned. Every setter below does nothing to an
        /// unassigned field.
        /// </summary>
        public bool IsBoardSelected { get; private set; }

        public virtual void SetBoardSelected(bool inSelected)
        {
            IsBoardSelected = inSelected;
            if (null != selectedBoard)
            {
                selectedBoard.SetActive(inSelected);
            }
        }

        public virtual void SetToolProhibited(bool inProhibited)
        {
            if (null != prohibitedMark)
            {
                prohibitedMark.SetActive(inProhibited);
            }
        }

        public virtual void SetToolHitTargetEnabled(bool inEnabled)
        {
            if (null != toolButtonCollider)
            {
                toolButtonCollider.enabled = inEnabled;
            }
        }

        public virtual void SetOptionToolButtonActive(bool inActive)
        {
            if (null != optionToolButton)
            {
                optionToolButton.SetActive(inActive);
            }
        }

        public virtual void ChangeToolLabelLanguage(string inStringKey)
        {
            if (null != toolLabel)
            {
                // The text is looked up once, in the current language, so it must be set again
                // after a language change.
                toolLabel.text = LanguageManager.Instance.GetTextValue(inStringKey);
            }
        }

        /// <summary> Where the option menu of the tool opens: beside the button. </summary>
        public virtual void GetOptionMenuSpawnPose(out Vector3 outPosition, out Quaternion outRotation, out Vector3 outScale)
        {
            // Falls back to this view's own transform when no option button is assigned. Scale is
            // always one.
            Transform anchor = null != optionToolButton ? optionToolButton.transform : transform;
            outPosition = anchor.position;
            outRotation = anchor.rotation;
            outScale = Vector3.one;
        }
    }
}
