/*
 * Shows an upgrade prompt in one of two ways. PopupDialog goes through the shared dialog manager,
 * and PopupDialogInContentWindow instantiates a confirm/cancel prefab inside a given
 * RectTransform. Both use four text keys, which have preset defaults and can be replaced through
 * SetStringByKey before popping up. "Learn more" raises telemetry and opens a web view menu aimed
 * at the pricing page, placed in front of the headset. "Not right now" only raises telemetry. The
 * web view menu is built lazily once, reused on later clicks, and destroyed explicitly in
 * OnDestroy.
 */
using UnityEngine;
using CommonComponent;

namespace VRMeeting.Menu
{
	public class VRMeetingUpsellDialogHandler : MonoBehaviour
	{
		public enum UITextType
		{
			Title,
			Info,
			NotRightNow,
			LearnMore,
		}
		/// <summary>
		/// Created on the first "Learn more" click and reused afterwards. Each later click only
		/// repositions it and resets its URL.
		/// </summary>
		private GameObject moreInfoWebpageMenu;
		private VRMeetingWebViewDialogController moreInfoWebPageController;
		private GameObject webpageMenuPrefab;

		[SerializeField]
		private GameObject UGUIConfirmCancelDialogPrefab;
		/// <summary>
		/// Unity's null comparison means a new in-window dialog can be created only after this one
		/// has been destroyed.
		/// </summary>
		private GameObject UGUIConfirmCancelDialog;

		/// <summary>
		/// These are text keys handed to the dialogs, not the displayed text itself.
		/// </summary>
		private string titleKey = "STRING_Business_Menu_Title_UpgradeAIO";
		private string infoKey = "STRING_Business_Menu_Content_Upgrade";
		private string notRightNowKey = "STRING_MessageMenu_Btn_NotRightNow";
		private string LearnMoreKey = "STRING_MessageMenu_Btn_LearnMore";

		private void Awake()
		{

			webpageMenuPrefab = Resources.Load("WebViewMenu") as GameObject;
		}

		private void OnDestroy()
		{

			// The web view is not created as a child of this object, so it would outlive this
			// handler unless destroyed here.
			if (moreInfoWebPageController != null)
			{
				Destroy(moreInfoWebPageController.gameObject);
			}
		}

		public void SetStringByKey(UITextType type, string key)
		{
			switch (type)
			{
				case UITextType.Title:
					titleKey = key;
					break;
				case UITextType.Info:
					infoKey = key;
					break;
				case UITextType.LearnMore:
					LearnMoreKey = key;
					break;
				case UITextType.NotRightNow:
					notRightNowKey = key;
					break;
				// Reached only for an integer cast to UITextType that is none of the four named
				// members.
				default:
					Debug.LogError("[VRMeetingUpsellDialogHandler::SetStringByKey] cannot set it key: " + key);
					break;
			}
		}

		public void PopupDialog()
		{
			if (VRMeeting.Dialog.VRMeetingDialogManager.instance == null)
			{
				Debug.LogError("[VRMeetingUpsellDialogHandler:PopupDialog] instance is null !!");
				return;
			}

			// "Learn more" is wired as the confirm action and "Not right now" as the cancel
			// action.
			VRMeeting.Dialog.VRMeetingDialogManager.instance.OpenDialog("DialogUpgrade",
				VRMeeting.Dialog.VRMeetingDialogManager.DialogPriority.Info,
				VRMeeting.Dialog.VRMeetingDialogManager.DialogType.ConfirmCancel,
				titleKey,
				infoKey,
				LearnMoreKey,
				notRightNowKey,
				() =>
				{
					OnLearnMoreBtnClicked();
				},
				() =>
				{
					OnNotRightNowBtnClick();
				}, true);
		}

		public void PopupDialogInContentWindow(RectTransform parentRect)
		{
			// A second call while the dialog still exists does nothing.
			if (UGUIConfirmCancelDialog != null)
			{
				return;
			}

			if (UGUIConfirmCancelDialogPrefab == null)
			{
				return;
			}

			UGUIConfirmCancelDialog = Instantiate(UGUIConfirmCancelDialogPrefab, parentRect.transform);
            var dialogView = UGUIConfirmCancelDialog.GetComponent<VRMeeting.PDS.UI.Panel.PDSDialogOverlayView>();
			// Confirm maps to the learn-more key and Cancel to the not-right-now key. Refresh runs
			// after all four keys are set so the view picks them up together.
			dialogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Title, titleKey);
			dialogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Content, infoKey);
			dialogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Cancel, notRightNowKey);
			dialogView.SetTextKeyByType(VRMeeting.PDS.UI.Panel.PDSDialogOverlayView.UITextType.Confirm, LearnMoreKey);
			dialogView.Refresh();
			UGUIConfirmCancelDialog.GetComponent<VRMeeting.PDS.UI.Panel.PSDDailogOverlayController>().SetCallback(() =>
			{
				OnLearnMoreBtnClicked();
			},
				() =>
				{
					OnNotRightNowBtnClick();
				});
		}

		public void PopupUpsellWebDialog()
		{
			// Raised on every call, including clicks that reuse an existing web view.
			EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryUpSellClickedEvent("Learn more"));

			Vector3 offsetBodyDirection = MenuUtil.GetPlayerFrontRelativePosition(1.6f);
			Vector3 localCameraWorldPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

			if (moreInfoWebpageMenu == null)
			{
				moreInfoWebpageMenu = Instantiate(webpageMenuPrefab);
				// Kept inactive until its URL and position are set, so it never shows at the wrong
				// place.
				moreInfoWebpageMenu.SetActive(false);

				moreInfoWebPageController = moreInfoWebpageMenu.GetComponent<VRMeetingWebViewDialogController>();

				if (moreInfoWebPageController != null)
				{
					moreInfoWebPageController.CloseCompleteCallback += OnWebPageCloseBtnClicked;
					moreInfoWebPageController.transform.SetParent(null);
				}
			}

			// If the prefab lacks the controller, the menu is still positioned and shown, just
			// without a URL.
			if (null != moreInfoWebPageController)
			{
				moreInfoWebPageController.SetUrl(BusinessProfileUtils.PricingPageUrl);
			}
			else
			{
				Debug.LogError("[VRMeetingUpsellDialogHandler:PopupUpsellWebDialog] moreInfoWebPageController is null");
			}

			// Placed at the headset's world position plus the offset from MenuUtil, then turned to
			// face the headset.
			moreInfoWebpageMenu.transform.position = localCameraWorldPos + offsetBodyDirection;
			MenuUtil.FaceHmd(moreInfoWebpageMenu.transform, Vector3.up);
			moreInfoWebpageMenu.SetActive(true);
		}

		private void OnNotRightNowBtnClick()
		{
			EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryUpSellClickedEvent("Not right now"));
		}

		private void OnLearnMoreBtnClicked()
		{
			PopupUpsellWebDialog();
		}

		private void OnWebPageCloseBtnClicked()
		{
			// On WaveVR and OculusVRMobile, closing does nothing more. On every other platform,
			// the pricing page is also opened through Application.OpenURL.
			switch (VRSystem.instance.CurrentPlatform)
			{
				case VRSystem.VRPlatform.WaveVR:
					break;
				case VRSystem.VRPlatform.OculusVRMobile:
					break;
				default:
					Application.OpenURL(BusinessProfileUtils.PricingPageUrl);
					break;
			}
		}
	}
}
