using UnityEngine;
using TMPro;
using SmartLocalization;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Table;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.NORVATEC.UI.Panel
{
    public class NORVATECPanelRoomSettingView : MonoBehaviour
    {
        [SerializeField]
        private GameObject panelRoot;
        [SerializeField]
        private InteractButton settingBtn;
        [SerializeField]
        private GameObject overlayObj;
        [SerializeField]
        private InteractButton clearRoomBtn;

        [Space]
        [Header("Permanent Room")]
        [SerializeField]
        private GameObject permanentSettingRoot;
        [SerializeField]
        private InteractButton turnOnPermanentBtn;
        [SerializeField]
        private InteractButton turnOffPermanentBtn;

        [Space]
        [Header("Table")]
        [SerializeField]
        private GameObject tableSettingRoot;
        [SerializeField]
        private InteractButton smallBtn;
        [SerializeField]
        private InteractButton mediumBtn;
        [SerializeField]
        private InteractButton largeBtn;
        [SerializeField]
        private InteractButton auditoriumBtn;
        [SerializeField]
        private InteractButton shareBtn;
        [SerializeField]
        private InteractButton unshareBtn;
        [SerializeField]
        private TextMeshProUGUI otherIsSharingMsg;
        [SerializeField]
        private string isSharingKey = "STRING_SharingMsg_Table";

        private TableSize highlightedSize = TableSize.NotDefined;

        public void OpenPanel()
        {
            SetObjActive(panelRoot, true);
        }

        public void ClosePanel()
        {
            SetObjActive(panelRoot, false);
        }

        public void SetSettingBtnActive(bool isActive)
        {
            if (null != settingBtn)
            {
                SetObjActive(settingBtn.gameObject, isActive);
            }
        }

        public void SetSettingBtnEnable(bool isEnable)
        {
            if (null != settingBtn)
            {
                settingBtn.SetBtnEnable(isEnable);
            }
        }

        public void SetOverlayActive(bool isActive)
        {
            SetObjActive(overlayObj, isActive);
        }

        public void SetClearRoomBtnEnable(bool isEnable)
        {
            if (null != clearRoomBtn)
            {
                clearRoomBtn.SetBtnEnable(isEnable);
            }
        }

        public void SetPermanentSettingActive(bool isActive)
        {
            SetObjActive(permanentSettingRoot, isActive);
        }

        public void SetTableSettingActive(bool isActive)
        {
            SetObjActive(tableSettingRoot, isActive);
        }

        /// <summary>
        /// Exactly one of the two permanent-room buttons is visible after this; a missing button is
        /// skipped.
        /// </summary>
        public void SwitchToTurnOnPermanentBtn()
        {
            if (null != turnOnPermanentBtn)
            {
                SetObjActive(turnOnPermanentBtn.gameObject, true);
            }
            if (null != turnOffPermanentBtn)
            {
                SetObjActive(turnOffPermanentBtn.gameObject, false);
            }
        }

        public void SwitchToTurnOffPermanentBtn()
        {
            if (null != turnOnPermanentBtn)
            {
                SetObjActive(turnOnPermanentBtn.gameObject, false);
            }
            if (null != turnOffPermanentBtn)
            {
                SetObjActive(turnOffPermanentBtn.gameObject, true);
            }
        }

        public void EnablePermanentBtns(bool isEnable)
        {
            if (null != turnOnPermanentBtn)
            {
                turnOnPermanentBtn.SetBtnEnable(isEnable);
            }
            if (null != turnOffPermanentBtn)
            {
                turnOffPermanentBtn.SetBtnEnable(isEnable);
            }
        }

        /// <summary>
        /// Clears the highlight before enabling, so none of the four size buttons is skipped as the
        /// highlighted one.
        /// </summary>
        public void InitializeMenu()
        {
            highlightedSize = TableSize.NotDefined;
            SetOverlayActive(false);
            SetClearRoomBtnEnable(true);
            // Must run before EnableAllTableOptions: that call leaves the highlighted size
            // untouched, so a leftover highlight would keep its button's old enable state.
            HighlightTableButton(TableSize.NotDefined);
            EnableAllTableOptions();
        }

        /// <summary>
        /// NotDefined unpresses all four buttons. The stored size also decides which button
        /// SetTableBtnsEnable leaves alone.
        /// </summary>
        public void HighlightTableButton(TableSize size)
        {
            highlightedSize = size;
            SetPressed(smallBtn, size == TableSize.Small);
            SetPressed(mediumBtn, size == TableSize.Medium);
            SetPressed(largeBtn, size == TableSize.Large);
            SetPressed(auditoriumBtn, size == TableSize.Auditorium);
        }

        public void DisableAllTableOptions()
        {
            SetTableBtnsEnable(false);
        }

        public void EnableAllTableOptions()
        {
            SetTableBtnsEnable(true);
        }

        /// <summary>
        /// Shared shows only the unshare button, enabled. Any other state shows only the share
        /// button, which is clickable only in Preview.
        /// </summary>
        public void SetShareBtnState(ShareState state)
        {
            bool isShared = state == ShareState.Shared;
            if (null != shareBtn)
            {
                SetObjActive(shareBtn.gameObject, !isShared);
                shareBtn.SetBtnEnable(state == ShareState.Preview);
            }
            if (null != unshareBtn)
            {
                SetObjActive(unshareBtn.gameObject, isShared);
                unshareBtn.SetBtnEnable(isShared);
            }
        }

        public void ShowOtherIsSharingMsg(string ownerName)
        {
            if (null == otherIsSharingMsg)
            {
                return;
            }
            otherIsSharingMsg.enabled = true;
            // The owner name is joined directly to the localized text with no separator added.
            otherIsSharingMsg.text = ownerName + LanguageManager.Instance.GetTextValue(isSharingKey);
        }

        public void HideOtherIsSharingMsg()
        {
            if (null != otherIsSharingMsg)
            {
                otherIsSharingMsg.enabled = false;
            }
        }

        // The highlighted size button stays as it is
        private void SetTableBtnsEnable(bool isEnable)
        {
            SetBtnEnableIfNotHighlighted(smallBtn, TableSize.Small, isEnable);
            SetBtnEnableIfNotHighlighted(mediumBtn, TableSize.Medium, isEnable);
            SetBtnEnableIfNotHighlighted(largeBtn, TableSize.Large, isEnable);
            SetBtnEnableIfNotHighlighted(auditoriumBtn, TableSize.Auditorium, isEnable);
        }

        /// <summary>
        /// Null buttons are skipped. With NotDefined highlighted, every non-null size button is
        /// changed.
        /// </summary>
        private void SetBtnEnableIfNotHighlighted(InteractButton btn, TableSize size, bool isEnable)
        {
            if (null != btn && size != highlightedSize)
            {
                btn.SetBtnEnable(isEnable);
            }
        }

        private void SetPressed(InteractButton btn, bool isPressed)
        {
            if (null != btn)
            {
                btn.ForceBtnStateToPressed(isPressed);
            }
        }

        /// <summary>
        /// Null objects are ignored, and SetActive is called only when the state actually changes.
        /// </summary>
        private void SetObjActive(GameObject obj, bool isActive)
        {
            if (null == obj || obj.activeSelf == isActive)
            {
                return;
            }
            obj.SetActive(isActive);
        }
    }
}
