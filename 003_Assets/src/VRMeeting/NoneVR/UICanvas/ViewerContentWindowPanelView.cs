/*
 * Drives a content-window panel that has three parts: a browser view with tabs, share and unshare
 * controls, and no-content and no-permission states; a content view with a title, subtitle and
 * header buttons; and a hint view with a title, description and share/unshare icon. Callers set
 * each element through its own setter. The panel itself keeps only the current tab mode, the two
 * localized tab titles, and a coroutine that slides the content-view title rect vertically between
 * its default Y and rootHideAnchorPosY. The null-guarded helpers at the end of the class treat
 * unassigned Inspector references as no-ops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas {
	public class ViewerContentWindowPanelView : MenuView {
		/// <summary>
		/// This is the resting position of the title rect and a fallback value. Awake overwrites it
		/// with the rect's scene position when the rect is assigned, and its x is held fixed during
		/// every slide.
		/// </summary>
		private Vector2 rootDefaultAnchorPos 		= new Vector2(30f, 20f);
		[SerializeField] private float rootHideAnchorPosY = 100f;

		[SerializeField] private TextMeshProUGUI browserViewTitleText;
		[SerializeField] private TextMeshProUGUI contentViewTitleText;
		[SerializeField] private TextMeshProUGUI contentViewSubTitleText;

		[SerializeField] private GameObject browserViewTabsRoot;
		[SerializeField] private TextMeshProUGUI openMySharedToggleText;
		[SerializeField] private TextMeshProUGUI viewAllToggleText;
		[SerializeField] private TextMeshProUGUI browseViewHintViewAllText;

		[SerializeField] private TextMeshProUGUI browseViewShareErrorText;
		[SerializeField] private Button browseViewShareButton;
		[SerializeField] private TextMeshProUGUI browseViewShareButtonText;
		[SerializeField] private Button browseViewUnShareButton;
		[SerializeField] private TextMeshProUGUI browseViewUnShareButtonText;
		[SerializeField] private GameObject browseViewShareLoadingIcon;

		[SerializeField] private GameObject browseViewNoContentSharingIcon;
		[SerializeField] private TextMeshProUGUI browseViewNoContentSharingText;
		[SerializeField] private GameObject browseViewNoPermissionIcon;
		[SerializeField] private TextMeshProUGUI browseViewNoPermissionTitleText;
		[SerializeField] private TextMeshProUGUI browseViewNoPermissionBodyText;

		[SerializeField] private GameObject browseViewShareDeviceAudioRoot;

		[SerializeField] private TextMeshProUGUI hintViewMainTitleText;
		[SerializeField] private TextMeshProUGUI hintViewMainDescriptionText;
		[SerializeField] private GameObject hintViewShareIcon;
		[SerializeField] private GameObject hintViewUnShareIcon;

		[SerializeField] private Button  rightArrowButton;
		[SerializeField] private Button  leftArrowButton;

		[SerializeField] private Button minimizeButton;
		[SerializeField] private Button unShareButton;
		[SerializeField] private Button refreshButton;
		[SerializeField] private GameObject contentViewTitleSperateLineObject;

		/// <summary>
		/// These fields are shared by both slide directions. The timer counts seconds into the
		/// current slide and the target is the Y value the slide heads toward. Only one coroutine
		/// handle is kept, so that a new slide can stop the previous one.
		/// </summary>
		private float iconAnimTimer;
		private float targetLayouPanelBottomValue;
		private Coroutine iconAnimCoroutine;

		[SerializeField] private RectTransform contentViewTitleRect;

		/// <summary>
		/// These placeholder titles are shown until OnLanguageChange replaces them. They are cached
		/// here so that UpdatePanelModeTitle can switch tabs without another lookup.
		/// </summary>
		private string mySharedScreenTitle = "My screens";
		private string allSharedItemTitle = "Shared items";
		private bool isAllSharedItemView = true;

		/// <summary>
		/// Reads the rect's scene-authored anchoredPosition once, before any slide moves it, so
		/// that ShowConentViewTitle later returns to that exact Y.
		/// </summary>
		private void Awake()
		{
			if(contentViewTitleRect != null)
			{
				rootDefaultAnchorPos = contentViewTitleRect.anchoredPosition;
			}
		}

		/// <summary>
		/// Refreshes both cached tab titles first, then redraws the browser title for whichever tab
		/// isAllSharedItemView currently selects, so a language change keeps the current tab's
		/// title.
		/// </summary>
		public void OnLanguageChange()
		{
			mySharedScreenTitle = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tab_ShareMyScreen");
			allSharedItemTitle = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_SharedItems");
			SetText(browserViewTitleText, isAllSharedItemView ? allSharedItemTitle : mySharedScreenTitle);
			SetText(openMySharedToggleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tab_ShareMyScreen"));
			SetText(viewAllToggleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tab_ViewAllShare"));
			SetText(browseViewHintViewAllText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Hint_SelectToView"));
			SetText(browseViewShareButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_Share"));
			SetText(browseViewUnShareButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_Unshare"));
			SetText(browseViewNoContentSharingText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Hint_NoSharedItem"));
			SetText(browseViewNoPermissionTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ScreenSharing_MAC_Without_Permission_Title"));
			SetText(browseViewNoPermissionBodyText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ScreenSharing_MAC_Without_Permission_Body"));
		}

		public void UpdatePanelModeTitle(bool isAllSharedItemView)
		{
			this.isAllSharedItemView = isAllSharedItemView;
			SetText(browserViewTitleText, isAllSharedItemView ?  allSharedItemTitle : mySharedScreenTitle);
		}

		/// <summary>
		/// Toggles the text component's enabled flag rather than its GameObject, so the object and
		/// any children stay active while only the title text stops rendering.
		/// </summary>
		public void SetBrowserViewTitleVisible(bool value)
		{
			if(browserViewTitleText != null && browserViewTitleText.enabled != value)
			{
				browserViewTitleText.enabled = value;
			}
		}

		public void SetBrowserViewTabRootVisible(bool value)
		{
			SetGameObjectActive(browserViewTabsRoot, value);
		}

		public void SetContentViewTitle(string value)
		{
			if(contentViewTitleText != null)
			{
				contentViewTitleText.SetText(value);
			}
		}

		public void SetContentViewSubTitle(string value)
		{
			if(contentViewSubTitleText != null)
			{
				contentViewSubTitleText.SetText(value);
			}
		}

		public void SetRightLeftButtonVisible(bool value)
		{
			if(rightArrowButton != null && rightArrowButton.gameObject.activeSelf != value)
			{
				rightArrowButton.gameObject.SetActive(value);
			}

			if(leftArrowButton != null && leftArrowButton.gameObject.activeSelf != value)
			{
				leftArrowButton.gameObject.SetActive(value);
			}
		}

		public void SetMinimizeButtonVisible(bool value)
		{
			if(minimizeButton != null && minimizeButton.gameObject.activeSelf != value)
			{
				minimizeButton.gameObject.SetActive(value);
			}
		}

		public void SetContentViewUnshareButtonVisible(bool value)
		{
			if(unShareButton != null && unShareButton.gameObject.activeSelf != value)
			{
				unShareButton.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// The title separator line follows the refresh button's visibility on every call, so
		/// hiding the refresh button also hides the line. The line can still be set on its own
		/// through SetContentViewTitleSeprateLineVisible.
		/// </summary>
		public void SetContentViewRefreshButtonVisible(bool value)
		{
			if(refreshButton != null && refreshButton.gameObject.activeSelf != value)
			{
				refreshButton.gameObject.SetActive(value);
			}
			
			SetContentViewTitleSeprateLineVisible(value);
		}

		public bool IsContentViewRefreshButtonVisible()
		{
			if(refreshButton == null)
			{
				return false;
			}
			return refreshButton.gameObject.activeSelf;
		}

		public void SetContentViewRefreshButtonInteractable(bool value)
		{
			if(refreshButton != null && refreshButton.interactable != value)
			{
				refreshButton.interactable = value;
			}
		}

		public void SetContentViewTitleSeprateLineVisible(bool value)
		{
			SetGameObjectActive(contentViewTitleSperateLineObject, value);
		}

		/// <summary>
		/// Exactly one of the two icons is active after the call: true shows the share icon, false
		/// shows the unshare icon.
		/// </summary>
		public void UpdateHintViewMainMessageIconVisible(bool isShare)
		{
			SetGameObjectActive(hintViewShareIcon, isShare);
			SetGameObjectActive(hintViewUnShareIcon, !isShare);
		}

		public void SetHintViewMainMessage(string titleValue, string descriptionValue)
		{
			SetText(hintViewMainTitleText, titleValue);
			SetText(hintViewMainDescriptionText, descriptionValue);
		}

		public void SetBrwoseViewShareErrorMessageText(string value)
		{
			SetText(browseViewShareErrorText, value);
		}

		public void SetBrwoseViewShareErrorMessageVisible(bool value)
		{
			SetTextVisible(browseViewShareErrorText, value);
		}

		public void SetBrwoseViewAllFileHintVisible(bool value)
		{
			SetTextVisible(browseViewHintViewAllText, value);
		}

		public void SetBrwoseViewNoContentSharingVisible(bool value)
		{
			SetGameObjectActive(browseViewNoContentSharingIcon, value);
		}

		/// <summary>
		/// The icon and both permission texts switch together, so the no-permission message is
		/// never shown in part.
		/// </summary>
		public void SetBrwoseViewNoPermissionVisible(bool value)
		{
			SetGameObjectActive(browseViewNoPermissionIcon, value);
			SetTextVisible(browseViewNoPermissionTitleText, value);
			SetTextVisible(browseViewNoPermissionBodyText, value);
		}

		public void SetBrowserViewShareButtonInteractable(bool value)
		{
			SetButtonInteractable(browseViewShareButton, value);
		}

		public void SetBrowserViewUnShareButtonInteractable(bool value)
		{
			SetButtonInteractable(browseViewUnShareButton, value);
		}

		public void SetBrowserViewShareButtonVisible(bool value)
		{
			SetButtonActive(browseViewShareButton, value);
		}

		public void SetBrowserViewUnShareButtonVisible(bool value)
		{
			SetButtonActive(browseViewUnShareButton, value);
		}

		public void SetBrowseViewShareLoadingIconVisible(bool value)
		{
			SetGameObjectActive(browseViewShareLoadingIcon, value);
		}

		public void SetBrowseViewShareDeviceAudioToggleRootVisible(bool value)
		{
			SetGameObjectActive(browseViewShareDeviceAudioRoot, value);
		}

		/// <summary>
		/// Any running slide is stopped, and the timer is reset, before the new slide starts.
		/// Without this, two coroutines would write to the same rect and shared timer at once.
		/// </summary>
		public void HideConentViewTitle()
		{
			if(iconAnimCoroutine != null)
			{
				StopCoroutine(iconAnimCoroutine);
			}
			iconAnimTimer = 0;
			targetLayouPanelBottomValue = rootHideAnchorPosY;
			iconAnimCoroutine = StartCoroutine(IconAnim());
		}

		public void ShowConentViewTitle()
		{
			if(iconAnimCoroutine != null)
			{
				StopCoroutine(iconAnimCoroutine);
			}
			iconAnimTimer = 0;
			targetLayouPanelBottomValue = rootDefaultAnchorPos.y;
			iconAnimCoroutine = StartCoroutine(IconAnim());
		}

		/// <summary>
		/// Each frame it moves from the rect's current Y, not from a fixed start, by t = timer/2 of
		/// the remaining gap. This gives an ease-out that reaches the target by the 2-second mark,
		/// once Lerp clamps t to 1. For example, going from 20 to 100 with a 0.02 s frame gives t =
		/// 0.01, so 20 + 0.8 = 20.8. CeilToInt then rounds that up to 21.
		/// </summary>
		private IEnumerator IconAnim()
		{
			while(iconAnimTimer <= 2f)
			{
				// Yields before the first move, so the rect starts changing one frame after the
				// call. Delta time then accumulates from that frame onward.
				yield return null;
				iconAnimTimer += Time.deltaTime;

				if(contentViewTitleRect != null)
				{
					float yValue = Mathf.CeilToInt(Mathf.Lerp(contentViewTitleRect.anchoredPosition.y, targetLayouPanelBottomValue, iconAnimTimer / 2));
					contentViewTitleRect.anchoredPosition = new Vector2(rootDefaultAnchorPos.x, yValue);
				}
			}
		}
		
		private void SetText(TextMeshProUGUI textPro, string value)
		{
			if(textPro != null)
			{
				textPro.SetText(value);
			}
		}

		/// <summary>
		/// Shows or hides by activating the text's GameObject, unlike SetBrowserViewTitleVisible,
		/// which only disables the component.
		/// </summary>
		private void SetTextVisible(TextMeshProUGUI textPro, bool value)
		{
			if(textPro != null && textPro.gameObject.activeSelf != value)
			{
				textPro.gameObject.SetActive(value);
			}
		}

		private void SetGameObjectActive(GameObject obj, bool value)
		{
			if(obj != null && obj.activeSelf != value)
			{
				obj.SetActive(value);
			}
		}

		/// <summary>
		/// Unlike the visibility helpers, this assigns interactable even when the value is
		/// unchanged.
		/// </summary>
		private void SetButtonInteractable(Button theButton, bool value)
		{
			if(theButton != null)
			{
				theButton.interactable = value;
			}
		}

		/// <summary>
		/// Routes through SetGameObjectActive, so the button's whole GameObject is shown or hidden
		/// and SetActive is skipped when the state already matches.
		/// </summary>
		private void SetButtonActive(Button theButton, bool value)
		{
			if(theButton != null)
			{
				SetGameObjectActive(theButton.gameObject, value);
			}
		}
	}
}
