/*
 * Backs a Unity panel for sharing a public space with organization members. It holds the prefabs,
 * content roots, labels, buttons and scroll masks wired in the Inspector, and exposes thin methods
 * that another component calls to drive them. ChangeLanguage refreshes the localized labels, and
 * the search label doubles as both the typed query and the placeholder hint. List rows and
 * selected-member tags are created under their content roots and handed back to the caller. Height
 * comparisons tell the caller whether either list overflows its viewport, for example to toggle
 * the top and bottom masks.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.VFB
{
	public class VfbPublicSpaceSharePanelView : MonoBehaviour
	{
		[SerializeField] private GameObject orgMemberListItemPrefab;

		[SerializeField] private GameObject orgMemberTagListItemPrefab;

		[SerializeField] private GameObject orgMemberListContentRoot;

		[SerializeField] private GameObject orgMemberTagListContentRoot;

		[SerializeField] private GameObject searchButton;

		[SerializeField] private GameObject stopSearchButton;

		[SerializeField] private GameObject noResultObject;

		[SerializeField] private GameObject memberListTopMask;

		[SerializeField] private GameObject memberListBottomMask;

		[SerializeField] private GameObject memberTagListTopMask;

		[SerializeField] private GameObject memberTagListBottomMask;

		[SerializeField] private TextMeshProUGUI titleText;

		[SerializeField] private TextMeshProUGUI shareButtonText;

		[SerializeField] private TextMeshProUGUI searchFieldDefaultText;

		[SerializeField] private TextMeshProUGUI selectedUsersTitleText;

		[SerializeField] private TextMeshProUGUI noResultText;

		[SerializeField] private RectTransform memberListViewportRectTransform;

		[SerializeField] private RectTransform memberListContentRectTransform;

		[SerializeField] private RectTransform memberTagListViewportRectTransform;

		[SerializeField] private RectTransform memberTagListContentRectTransform;

		[SerializeField] private InteractButton shareBtn;

		[SerializeField] private GameObject keyboardBtn;

		[SerializeField] private GameObject closeBtn;

		[SerializeField] private GameObject mobileCloseBtn;

		[SerializeField] private GameObject settingsBtn;

		[SerializeField] private GameObject mobileSettingsBtn;

		private const string sharePublicSpaceMenuTitleLocalizationKey = "STRING_PublicSpaceShareUi_Title";

		private const string sharePublicSpaceMenuShareButtonLocalizationKey = "STRING_PublicSpaceShareUi_Btn_Share";

		private const string sharePublicSpaceMenuSelectedUsersListTitleLocalizationKey = "STRING_PublicSpaceShareUi_Title_SharingWith";

		private const string sharePublicSpaceMenuSearchFieldHintLocalizationKey = "STRING_VFB_InviteMenu_SearchFieldHint";

		public void ChangeLanguage()
		{
			string textValue = LanguageManager.Instance.GetTextValue("STRING_PublicSpaceShareUi_Title");
			if (titleText != null)
			{
				// An empty or null lookup keeps the label's current text, such as the default
				// saved in the prefab, instead of blanking it.
				titleText.text = (string.IsNullOrEmpty(textValue) ? titleText.text : textValue);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_PublicSpaceShareUi_Btn_Share");
			if (shareButtonText != null)
			{
				shareButtonText.text = (string.IsNullOrEmpty(textValue) ? shareButtonText.text : textValue);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_VFB_InviteMenu_SearchFieldHint");
			if (searchFieldDefaultText != null)
			{
				searchFieldDefaultText.text = (string.IsNullOrEmpty(textValue) ? searchFieldDefaultText.text : textValue);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_PublicSpaceShareUi_Title_SharingWith");
			if (selectedUsersTitleText != null)
			{
				selectedUsersTitleText.text = (string.IsNullOrEmpty(textValue) ? selectedUsersTitleText.text : textValue);
			}
		}

		/// <summary>
		/// Writes into the same label that SetDefaultSearchText and ChangeLanguage fill with the
		/// hint, so the query and the placeholder share one text field.
		/// </summary>
		public void SetSearchText(string searchText)
		{
			if (searchFieldDefaultText != null)
			{
				searchFieldDefaultText.text = searchText;
			}
		}

		public string GetSearchText()
		{
			// Gives callers an empty string rather than null when no label is assigned, so they
			// can compare or trim the result directly.
			if (!(searchFieldDefaultText != null))
			{
				return "";
			}
			// This may be the localized hint rather than user input, because that text lives in
			// the same label.
			return searchFieldDefaultText.text;
		}

		public void SetDefaultSearchText()
		{
			if (searchFieldDefaultText != null)
			{
				// Unlike ChangeLanguage, this assigns the lookup result directly, with no fallback
				// to the previous text.
				searchFieldDefaultText.text = LanguageManager.Instance.GetTextValue("STRING_VFB_InviteMenu_SearchFieldHint");
			}
		}

		public GameObject AddOrgMemberToList()
		{
			// Parents the new row to the member list's content root so it shows in that list; the
			// view keeps no reference, so the caller fills in and later removes the returned
			// object.
			return Object.Instantiate(orgMemberListItemPrefab, orgMemberListContentRoot.transform);
		}

		public GameObject AddSelectedOrgMemberToTagList()
		{
			// Same pattern as AddOrgMemberToList, but for the list of selected-member tags.
			return Object.Instantiate(orgMemberTagListItemPrefab, orgMemberTagListContentRoot.transform);
		}

		/// <summary>
		/// The search and stop-search buttons are separate objects; the caller decides which one
		/// shows.
		/// </summary>
		public void EnableSearchButton(bool enable)
		{
			if (searchButton != null)
			{
				searchButton.SetActive(enable);
			}
		}

		public void EnableStopSearchButton(bool enable)
		{
			if (stopSearchButton != null)
			{
				stopSearchButton.SetActive(enable);
			}
		}

		public void EnableNoResult(bool enable)
		{
			if (noResultObject != null)
			{
				noResultObject.SetActive(enable);
			}
		}

		public void EnableMemberListTopMask(bool enable)
		{
			if (memberListTopMask != null)
			{
				memberListTopMask.SetActive(enable);
			}
		}

		public void EnableMemberListBottomMask(bool enable)
		{
			if (memberListBottomMask != null)
			{
				memberListBottomMask.SetActive(enable);
			}
		}

		public void EnableMemberTagListTopMask(bool enable)
		{
			if (memberTagListTopMask != null)
			{
				memberTagListTopMask.SetActive(enable);
			}
		}

		public void EnableMemberTagListBottomMask(bool enable)
		{
			if (memberTagListBottomMask != null)
			{
				memberTagListBottomMask.SetActive(enable);
			}
		}

		/// <summary>
		/// Unlike the other toggles, this calls the button's SetBtnEnable instead of changing the
		/// GameObject's active state.
		/// </summary>
		public void EnableShareBtn(bool inEnable)
		{
			shareBtn?.SetBtnEnable(inEnable);
		}

		public void EnableKeyboardBtn(bool inEnable)
		{
			if (keyboardBtn != null)
			{
				keyboardBtn.SetActive(inEnable);
			}
		}

		/// <summary>
		/// The mobile and standard close and settings buttons are toggled independently, so the
		/// caller chooses which set appears.
		/// </summary>
		public void EnableMobileCloseButton(bool inEnable)
		{
			if (mobileCloseBtn != null)
			{
				mobileCloseBtn.SetActive(inEnable);
			}
		}

		public void EnableCloseButton(bool inEnable)
		{
			if (closeBtn != null)
			{
				closeBtn.SetActive(inEnable);
			}
		}

		public void EnableMobileSettingsButton(bool inEnable)
		{
			if (mobileSettingsBtn != null)
			{
				mobileSettingsBtn.SetActive(inEnable);
			}
		}

		public void EnableSettingsButton(bool inEnable)
		{
			if (settingsBtn != null)
			{
				settingsBtn.SetActive(inEnable);
			}
		}

		/// <summary>
		/// Missing references count as overflowing. Otherwise the check is strictly greater:
		/// content 480 in a 400 viewport gives true, while 400 in 400 gives false.
		/// </summary>
		public bool IsMemberListOverViewport()
		{
			if (memberListContentRectTransform == null || memberListViewportRectTransform == null)
			{
				return true;
			}
			return memberListContentRectTransform.rect.height > memberListViewportRectTransform.rect.height;
		}

		/// <summary>
		/// Same rule as IsMemberListOverViewport, applied to the selected-member tag list.
		/// </summary>
		public bool IsMemberTagListOverViewport()
		{
			if (memberTagListContentRectTransform == null || memberTagListViewportRectTransform == null)
			{
				return true;
			}
			return memberTagListContentRectTransform.rect.height > memberTagListViewportRectTransform.rect.height;
		}
	}
}
