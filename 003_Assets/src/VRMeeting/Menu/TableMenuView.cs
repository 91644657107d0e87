/*
 * Drives a table-options menu with four size buttons (small, medium, large, auditorium) and a
 * share toggle. InitButtons must run first because it stores the callbacks that every later state
 * change hands back to the button controllers. The Highlight methods mark one size as Clicked and
 * bind it to the "already clicked" callback, while the other three return to Normal with their own
 * callbacks. SetShareBtnState swaps the share button's hint and listener between the share,
 * unshare and disabled actions. The size and share labels are re-localized on every enable, and a
 * line naming another sharer can be shown or hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

namespace VRMeeting.Menu
{
    public class TableMenuView : MenuView
    {
        [SerializeField]
        VRMeetingButtonController roundTableButtonController = null;
        [SerializeField]
        VRMeetingButtonController uShapeTableButtonController = null;
        [SerializeField]
        VRMeetingButtonController rectangleTableButtonController = null;
        [SerializeField]
        VRMeetingButtonController smallButtonController = null;
        [SerializeField]
        VRMeetingButtonController mediumButtonController = null;
        [SerializeField]
        VRMeetingButtonController largeButtonController = null;
        [SerializeField]
        VRMeetingButtonController auditoriumButtonController = null;
        [SerializeField]
        VRMeetingButtonController shareButtonController = null;
        [SerializeField]
        TMP_Text sizeLabel = null;
        [SerializeField]
        TMP_Text shareLabel = null;
        [SerializeField]
        TMP_Text otherIsSharingMsg = null;
        /// <summary>
        /// The disabled hint defaults to the same key as the normal share hint, so the two show the
        /// same text unless set differently in the inspector.
        /// </summary>
        [SerializeField]
        string shareButtonHintKey = "STRING_BtnHint_Table_Share";
        [SerializeField]
        string unshareButtonHintKey = "STRING_BtnHint_Table_UnShare";
        [SerializeField]
        string shareButtonDisabledHintKey = "STRING_BtnHint_Table_Share";
        [SerializeField]
        string sizeLabelKey = "STRING_MenuLabel_Table_Size";
        [SerializeField]
        string isSharingKey = "STRING_SharingMsg_Table";
        [SerializeField]
        string shareLabelKey = "STRING_BtnHint_Table_Share";

        /// <summary>
        /// The stored callbacks are null until InitButtons runs. The Highlight, Enable and Disable
        /// methods and SetShareBtnState pass these fields on, so calling any of them earlier hands
        /// null listeners to the controllers.
        /// </summary>
        private UnityEngine.Events.UnityAction smallButtonEvent;
        private UnityEngine.Events.UnityAction mediumButtonEvent;
        private UnityEngine.Events.UnityAction largeButtonEvent;
        private UnityEngine.Events.UnityAction auditoriumButtonEvent;
        private UnityEngine.Events.UnityAction tableSizeBtnAlreadyClickedEvent;

        private UnityEngine.Events.UnityAction shareEvent;
        private UnityEngine.Events.UnityAction unshareEvent;
        private UnityEngine.Events.UnityAction disabledBtnClickedEvent;

        /// <summary>
        /// The hint key is read from the GenieButtonMenuView on the same GameObject as the share
        /// controller. The controller state is set before the switch, so an unhandled state still
        /// changes the button but leaves its previous hint and listener in place.
        /// </summary>
        public void SetShareBtnState(BtnState btnState)
        {
            GenieButtonMenuView btnView = shareButtonController.GetComponent<GenieButtonMenuView>();
            shareButtonController.SetBtnState(btnState);
            switch (btnState)
            {
            case BtnState.Normal:
                btnView.HintKey = shareButtonHintKey;
                shareButtonController.SetPressedEventListener(shareEvent);
                break;
            case BtnState.Clicked:
                btnView.HintKey = unshareButtonHintKey;
                shareButtonController.SetPressedEventListener(unshareEvent);
                break;
            case BtnState.Disabled:
                btnView.HintKey = shareButtonDisabledHintKey;
                shareButtonController.SetPressedEventListener(disabledBtnClickedEvent);
                break;
            default:
                Debug.LogError(btnState.ToString() + " not handled");
                return;
            }
        }

        /// <summary>
        /// Example: switching from medium to small gives medium back its own mediumButtonEvent.
        /// Small then routes presses to tableSizeBtnAlreadyClickedEvent, so pressing the current
        /// size again does not reselect it.
        /// </summary>
        public void HighlightSmallButton()
        {
            smallButtonController.SetBtnState(BtnState.Clicked, tableSizeBtnAlreadyClickedEvent);
            mediumButtonController.SetBtnState(BtnState.Normal, mediumButtonEvent);
            largeButtonController.SetBtnState(BtnState.Normal, largeButtonEvent);
            auditoriumButtonController.SetBtnState(BtnState.Normal, auditoriumButtonEvent);
        }

        public void HighlightMediumButton()
        {
            smallButtonController.SetBtnState(BtnState.Normal, smallButtonEvent);
            mediumButtonController.SetBtnState(BtnState.Clicked, tableSizeBtnAlreadyClickedEvent);
            largeButtonController.SetBtnState(BtnState.Normal, largeButtonEvent);
            auditoriumButtonController.SetBtnState(BtnState.Normal, auditoriumButtonEvent);
        }

        public void HighlightLargeButton()
        {
            smallButtonController.SetBtnState(BtnState.Normal, smallButtonEvent);
            mediumButtonController.SetBtnState(BtnState.Normal, mediumButtonEvent);
            largeButtonController.SetBtnState(BtnState.Clicked, tableSizeBtnAlreadyClickedEvent);
            auditoriumButtonController.SetBtnState(BtnState.Normal, auditoriumButtonEvent);
        }

        public void HighlightAuditoriumButton()
        {
            smallButtonController.SetBtnState(BtnState.Normal, smallButtonEvent);
            mediumButtonController.SetBtnState(BtnState.Normal, mediumButtonEvent);
            largeButtonController.SetBtnState(BtnState.Normal, largeButtonEvent);
            auditoriumButtonController.SetBtnState(BtnState.Clicked, tableSizeBtnAlreadyClickedEvent);
        }

        /// <summary>
        /// Each controller decides from its own state whether to disable. The listener passed in is
        /// disabledBtnClickedEvent, so presses on the disabled buttons report through that single
        /// callback.
        /// </summary>
        public void DisableAllTableOptions()
        {
            smallButtonController.DisableIfNotClicked(disabledBtnClickedEvent);
            mediumButtonController.DisableIfNotClicked(disabledBtnClickedEvent);
            largeButtonController.DisableIfNotClicked(disabledBtnClickedEvent);
            auditoriumButtonController.DisableIfNotClicked(disabledBtnClickedEvent);
        }

        /// <summary>
        /// The counterpart of DisableAllTableOptions: each button gets back its own size callback
        /// rather than one shared callback.
        /// </summary>
        public void EnableAllTableOptions()
        {
            smallButtonController.EnableIfNotClicked(smallButtonEvent);
            mediumButtonController.EnableIfNotClicked(mediumButtonEvent);
            largeButtonController.EnableIfNotClicked(largeButtonEvent);
            auditoriumButtonController.EnableIfNotClicked(auditoriumButtonEvent);
        }

        /// <summary>
        /// All eight callbacks are kept for later rebinding, but only five listeners are wired
        /// here. The share button starts on onShareEvent, which matches what SetShareBtnState
        /// installs for the Normal state. No size button is highlighted until a Highlight method is
        /// called.
        /// </summary>
        public void InitButtons(
            UnityAction onSmallButtonClicked , 
            UnityAction onMediumButtonClicked,
            UnityAction onLargeButtonClicked,
            UnityAction onAuditoriumButtonClicked,
            UnityAction onShareEvent,
            UnityAction onUnshareEvent,
            UnityAction onDisabledBtnClicked,
            UnityAction onTableSizeBtnAlreadyClicked)
        {
            smallButtonEvent = onSmallButtonClicked;
            mediumButtonEvent = onMediumButtonClicked;
            largeButtonEvent = onLargeButtonClicked;
            auditoriumButtonEvent = onAuditoriumButtonClicked;
            shareEvent = onShareEvent;
            unshareEvent = onUnshareEvent;
            disabledBtnClickedEvent = onDisabledBtnClicked;
            tableSizeBtnAlreadyClickedEvent = onTableSizeBtnAlreadyClicked;
            
            smallButtonController.SetPressedEventListener(smallButtonEvent);
            mediumButtonController.SetPressedEventListener(mediumButtonEvent);
            largeButtonController.SetPressedEventListener(largeButtonEvent);
            auditoriumButtonController.SetPressedEventListener(auditoriumButtonEvent);
            shareButtonController.SetPressedEventListener(onShareEvent);
        }

        /// <summary>
        /// Refreshes the labels each time the menu is activated, so a language change made while it
        /// was hidden shows up on reopening.
        /// </summary>
        private void OnEnable()
        {
            ChangeLanguage();
        }

        public void ChangeLanguage()
        {
            sizeLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue(sizeLabelKey);
            shareLabel.text = SmartLocalization.LanguageManager.Instance.GetTextValue(shareLabelKey);
        }

        /// <summary>
        /// The owner name is joined directly in front of the localized text with no separator, so
        /// any space or punctuation has to come from the localized string.
        /// </summary>
        public void ShowOtherIsSharingMsg(string ownerName)
        {
            otherIsSharingMsg.enabled = true;
            string isSharing = SmartLocalization.LanguageManager.Instance.GetTextValue(isSharingKey);
            otherIsSharingMsg.text = ownerName + isSharing;
        }

        /// <summary>
        /// Only the text component is disabled; its text stays in place until the next
        /// ShowOtherIsSharingMsg overwrites it.
        /// </summary>
        public void HideOtherIsSharingMsg()
        {
            otherIsSharingMsg.enabled = false;
        }
    }
}
