using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.VFB.UI
{
    // View of the invite participants panel: org member list with search, the selected members as tags and the create / update button.
    public class VfbInviteParticipantPanelView : MonoBehaviour
    {
        [SerializeField] private GameObject orgMemberTagListItemPrefab;
        [SerializeField] private GameObject orgMemberTagListContentRoot;
        [SerializeField] private GameObject searchButton;
        [SerializeField] private GameObject stopSearchButton;
        [SerializeField] private GameObject noResultObject;
        [SerializeField] private GameObject orgMemberListTitle;
        [SerializeField] private GameObject memberListTopMask;
        [SerializeField] private GameObject memberListBottomMask;
        [SerializeField] private GameObject memberTagListTopMask;
        [SerializeField] private GameObject memberTagListBottomMask;
        [SerializeField] private TextMeshProUGUI searchFieldDefaultText;
        [SerializeField] private TextMeshProUGUI selectedUsersTitleText;
        [SerializeField] private TextMeshProUGUI orgMembersCountText;
        [SerializeField] private TextMeshProUGUI selectedOrgMembersCountText;
        [SerializeField] private TextMeshProUGUI selectAllText;
        [SerializeField] private TextMeshProUGUI createSessionButtonText;
        [SerializeField] private RectTransform memberListViewportRectTransform;
        [SerializeField] private RectTransform memberListContentRectTransform;
        [SerializeField] private RectTransform memberTagListViewportRectTransform;
        [SerializeField] private RectTransform memberTagListContentRectTransform;
        [SerializeField] private InteractButton createSessionBtn;

        private const string searchFieldHintLocalizationKey = "STRING_VFB_InviteMenu_SearchFieldHint";
        private const string selectedUsersListTitleLocalizationKey = "STRING_VFB_InviteMenu_SelectedParticipantsListTitle";
        private const string selectAllLocalizationKey = "STRING_VFB_InviteMenu_Btn_SelectAll";
        private const string updateLocalizationKey = "STRING_VFB_InviteMenu_Btn_Update";

        /// <summary>
        /// Missing translations keep the text that is already shown. The create button text is not
        /// changed here.
        /// </summary>
        public void ChangeLanguage()
        {
            SetLocalizedText(searchFieldDefaultText, searchFieldHintLocalizationKey);
            SetLocalizedText(selectedUsersTitleText, selectedUsersListTitleLocalizationKey);
            SetLocalizedText(selectAllText, selectAllLocalizationKey);
        }

        public void SetSelectAllText()
        {
            SetLocalizedText(selectAllText, selectAllLocalizationKey);
        }

        /// <summary>
        /// If there is no translation, the button falls back to the literal "Update" and is never
        /// left blank.
        /// </summary>
        public void ChangeCreateBtnTextToUpdate()
        {
            if (createSessionButtonText != null)
            {
                string textValue = LanguageManager.Instance.GetTextValue(updateLocalizationKey);
                createSessionButtonText.text = string.IsNullOrEmpty(textValue) ? "Update" : textValue;
            }
        }

        /// <summary>
        /// The visual state and the collider are switched together, so a disabled button cannot be
        /// pressed.
        /// </summary>
        public void EnableCreateSessionBtn(bool inEnable)
        {
            if (createSessionBtn != null)
            {
                createSessionBtn.SetBtnEnable(inEnable);
                createSessionBtn.SetColliderEnable(inEnable);
            }
        }

        public void SetSearchText(string searchText)
        {
            if (searchFieldDefaultText != null)
            {
                searchFieldDefaultText.text = searchText;
            }
        }

        /// <summary>
        /// Typed text and the hint share one text component. After SetDefaultSearchText, this
        /// returns the localized hint text. It returns "" only when the component is missing.
        /// </summary>
        public string GetSearchText()
        {
            if (searchFieldDefaultText == null)
            {
                return "";
            }
            return searchFieldDefaultText.text;
        }

        public void SetDefaultSearchText()
        {
            if (searchFieldDefaultText != null)
            {
                searchFieldDefaultText.text = LanguageManager.Instance.GetTextValue(searchFieldHintLocalizationKey);
            }
        }

        /// <summary>
        /// Shows the count in brackets, for example 12 shows "(12)".
        /// </summary>
        public void SetOrgMembersCount(int inCount)
        {
            if (orgMembersCountText != null)
            {
                orgMembersCountText.text = "(" + inCount + ")";
            }
        }

        // inMax is -1 when there is no limit.
        public void SetSelectedOrgMembersCount(int inCount, int inMax)
        {
            // For example, 3 with no limit shows "(3)", and 3 with a limit of 10 shows "(3/10)".
            if (selectedOrgMembersCountText != null)
            {
                selectedOrgMembersCountText.text = inMax < 0 ? "(" + inCount + ")" : "(" + inCount + "/" + inMax + ")";
            }
        }

        /// <summary>
        /// The caller fills in the returned tag item. Both the prefab and the content root must be
        /// assigned.
        /// </summary>
        public GameObject AddSelectedOrgMemberToTagList()
        {
            return Object.Instantiate(orgMemberTagListItemPrefab, orgMemberTagListContentRoot.transform);
        }

        public void EnableOrgMemberListTitle(bool enable)
        {
            SetActive(orgMemberListTitle, enable);
        }

        public void EnableSearchButton(bool enable)
        {
            SetActive(searchButton, enable);
        }

        public void EnableStopSearchButton(bool enable)
        {
            SetActive(stopSearchButton, enable);
        }

        public void EnableNoResult(bool enable)
        {
            SetActive(noResultObject, enable);
        }

        public void EnableMemberListTopMask(bool enable)
        {
            SetActive(memberListTopMask, enable);
        }

        public void EnableMemberListBottomMask(bool enable)
        {
            SetActive(memberListBottomMask, enable);
        }

        public void EnableMemberTagListTopMask(bool enable)
        {
            SetActive(memberTagListTopMask, enable);
        }

        public void EnableMemberTagListBottomMask(bool enable)
        {
            SetActive(memberTagListBottomMask, enable);
        }

        /// <summary>
        /// True means the content is taller than the viewport and can scroll, which is what the
        /// masks rely on. Missing rects count as over the viewport, so the masks show.
        /// </summary>
        public bool IsMemberListOverViewport()
        {
            if (memberListContentRectTransform == null || memberListViewportRectTransform == null)
            {
                return true;
            }
            return memberListContentRectTransform.rect.height > memberListViewportRectTransform.rect.height;
        }

        public bool IsMemberTagListOverViewport()
        {
            if (memberTagListContentRectTransform == null || memberTagListViewportRectTransform == null)
            {
                return true;
            }
            return memberTagListContentRectTransform.rect.height > memberTagListViewportRectTransform.rect.height;
        }

        private void SetLocalizedText(TextMeshProUGUI inText, string inKey)
        {
            if (inText == null)
            {
                return;
            }
            string textValue = LanguageManager.Instance.GetTextValue(inKey);
            // An empty or missing translation keeps the current text, so the label does not go
            // blank.
            inText.text = string.IsNullOrEmpty(textValue) ? inText.text : textValue;
        }

        private void SetActive(GameObject inGo, bool inActive)
        {
            if (inGo != null)
            {
                inGo.SetActive(inActive);
            }
        }
    }
}
