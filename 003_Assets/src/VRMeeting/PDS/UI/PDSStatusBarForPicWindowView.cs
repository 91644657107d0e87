/*
 * Drives the status bar of a picture content window, adding zoom controls, 360-mode buttons and
 * localized hint labels on top of PDSStatusBarBaseView. While the component is enabled it listens
 * for VfbSelfUserDynamicSessionCreatorChangedEvent and answers each one by calling
 * SetupBtnsBasedOnOwnershipBigScrn. The three SetupBtnsWhen overrides that take role flags each
 * pick one of three branches: the window's own owner, a space owner or member or dynamic session
 * creator, or anyone else. Each branch first shows controls and then disables some of them. Most
 * show and enable helpers compare the current state first and touch the object only when it
 * differs.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.PDS.UI
{
	/// <summary>
	/// The serialized references are assigned in the inspector, and most methods skip any that are
	/// null. SwitchToRestore360ModeBtn, SwitchToMake360ModeBtn and Hide360ModeBtn use
	/// make360ModeBtn and restore360ModeBtn directly, so both must be assigned before those methods
	/// are called.
	/// </summary>
	public class PDSStatusBarForPicWindowView : PDSStatusBarBaseView
	{
		[SerializeField]
		private TextMeshProUGUI resetMoveBtnHintText;

		[SerializeField]
		private TextMeshProUGUI zoomOutBtnHintText;

		[SerializeField]
		private TextMeshProUGUI zoomInBtnHintText;

		[SerializeField]
		private InteractButton zoomOutBtn;

		[SerializeField]
		private InteractButton zoomInBtn;

		/// <summary>
		/// Label that SetZoomValue fills with the current scale as a percentage.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI zoomValueText;

		[SerializeField]
		private TextMeshProUGUI flatUiBtnHintText;

		/// <summary>
		/// make360ModeBtn and restore360ModeBtn are shown as a pair by the Switch methods, so at
		/// most one of them is active after either Switch call.
		/// </summary>
		[SerializeField]
		private InteractButton make360ModeBtn;

		[SerializeField]
		private InteractButton restore360ModeBtn;

		[SerializeField]
		private InteractButton resetZoomPanBtn;

		[SerializeField]
		private TextMeshProUGUI make360ModeBtnHint;

		[SerializeField]
		private TextMeshProUGUI restore360ModeBtnHint;

		/// <summary>
		/// Second make-360 button placed on the request control bar, toggled only by
		/// SetMake360BtnOnRequestControlBarActive.
		/// </summary>
		[SerializeField]
		private InteractButton make360ModeBtnOnRequestBar;

		[SerializeField]
		private TextMeshProUGUI make360ModeBtnOnRequestBarHint;

		protected override void OnEnable()
		{
			base.OnEnable();
			// The same method group is removed in OnDisable, so the handler runs only while this
			// component is enabled.
			EventBus.StartListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			EventBus.StopListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
		}

		private void OnVfbSelfUserDynamicSessionCreatorChangedEvent(VfbSelfUserDynamicSessionCreatorChangedEvent inEvent)
		{
			Debug.Log("[PDSStatusBarForPicWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Enter]");
			// The session creator changed, so the role-dependent button layout is built again from
			// the new state.
			SetupBtnsBasedOnOwnershipBigScrn();
			Debug.Log("[PDSStatusBarForPicWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Leave]");
		}

		protected override void SetupL10nHintTexts()
		{
			// Base labels are set first, then each label of this view that is present. A null
			// label is skipped, not an error.
			base.SetupL10nHintTexts();
			if (null != resetMoveBtnHintText)
			{
				resetMoveBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PDF_RefreshBtn_Hint");
			}
			if (null != zoomOutBtnHintText)
			{
				zoomOutBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_ZoomOutBtn_HintText");
			}
			if (null != zoomInBtnHintText)
			{
				zoomInBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_ZoomInBtn_HintText");
			}
			if (null != flatUiBtnHintText)
			{
				flatUiBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_DecoBtn_Hint");
			}
			if (null != make360ModeBtnHint)
			{
				make360ModeBtnHint.text = LanguageManager.Instance.GetTextValue("STRING_360video_Playmode_Hint");
			}
			if (null != restore360ModeBtnHint)
			{
				restore360ModeBtnHint.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_Exit360ModeBtn_Hint");
			}
			if (null != make360ModeBtnOnRequestBarHint)
			{
				// Uses the same key as make360ModeBtnHint, so both make-360 buttons show the same
				// hint.
				make360ModeBtnOnRequestBarHint.text = LanguageManager.Instance.GetTextValue("STRING_360video_Playmode_Hint");
			}
		}

		public void SetZoomOutBtnEnable(bool inEnable)
		{
			// SetBtnEnable is called only when the state actually changes. Calling it with the
			// current state does nothing.
			if (null != zoomOutBtn && zoomOutBtn.IsEnable != inEnable)
			{
				zoomOutBtn.SetBtnEnable(inEnable);
			}
		}

		public void SetZoomInBtnEnable(bool inEnable)
		{
			if (null != zoomInBtn && zoomInBtn.IsEnable != inEnable)
			{
				zoomInBtn.SetBtnEnable(inEnable);
			}
		}

		public void ShowZoomInBtn(bool inShow)
		{
			// With a null zoomInBtn the left side is null, and null == inShow is false, so the
			// condition passes. The ?. then skips SetActive, and the call is a no-op. With a
			// present button that is already in the wanted state, SetActive is not called.
			if (!(zoomInBtn?.gameObject.activeSelf == inShow))
			{
				zoomInBtn?.gameObject.SetActive(inShow);
			}
		}

		public void ShowZoomOutBtn(bool inShow)
		{
			if (!(zoomOutBtn?.gameObject.activeSelf == inShow))
			{
				zoomOutBtn?.gameObject.SetActive(inShow);
			}
		}

		public void ShowZoomValueText(bool inShow)
		{
			if (!(zoomValueText?.gameObject.activeSelf == inShow))
			{
				zoomValueText?.gameObject.SetActive(inShow);
			}
		}

		public void ShowResetZoomPanBtn(bool inShow)
		{
			if (!(resetZoomPanBtn?.gameObject.activeSelf == inShow))
			{
				resetZoomPanBtn?.gameObject.SetActive(inShow);
			}
		}

		public void SetZoomValue(float inScale)
		{
			if (null != zoomValueText)
			{
				// P1 formats the scale as a percent with one decimal, using the current culture. A
				// scale of 1.25 becomes 125.0 with a percent sign, and 1 becomes 100.0.
				zoomValueText.text = inScale.ToString("P1");
			}
		}

		public override void ShowUpSellBtns()
		{
			// The base behavior is replaced by a log only, so no upsell buttons appear for this
			// window.
			Debug.Log("[PDSStatusBarForPicWindowView][ShowUpSellBtns] Free user can use publish btn for PIC file");
		}

		public void SwitchToRestore360ModeBtn()
		{
			make360ModeBtn.gameObject.SetActive(value: false);
			restore360ModeBtn.gameObject.SetActive(value: true);
		}

		public void SwitchToMake360ModeBtn()
		{
			make360ModeBtn.gameObject.SetActive(value: true);
			restore360ModeBtn.gameObject.SetActive(value: false);
		}

		public void Hide360ModeBtn()
		{
			make360ModeBtn.gameObject.SetActive(value: false);
			restore360ModeBtn.gameObject.SetActive(value: false);
		}

		public void SetMake360BtnOnRequestControlBarActive(bool inActive)
		{
			// Unlike the other show helpers there is no state comparison here. SetActive is called
			// every time the button exists.
			make360ModeBtnOnRequestBar?.gameObject.SetActive(inActive);
		}

		public override void SetUnPublishBtnEnable(bool inEnable)
		{
			base.SetUnPublishBtnEnable(inEnable);
			if (null != unPublishBtn)
			{
				// The hint is reset to off on every call. Without this, a hint turned on by an
				// earlier disable would persist after the button is enabled again.
				unPublishBtn.SetEnableHintWhenDisabled(enableHintWhenDisabled: false);
				// The warning hint is turned back on only when the button is being disabled and
				// the content-window manager reports the private limit as exceeded.
				if (!inEnable && ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
				{
					Debug.Log("[PDSStatusBarForPicWindowView][SetUnPublishBtnEnable] Over private pic window number, need to show the warning when hover unpublic button");
					unPublishBtn.SetEnableHintWhenDisabled(enableHintWhenDisabled: true);
				}
			}
		}

		public override void HideAllButtons()
		{
			base.HideAllButtons();
			// Each control is deactivated only if it is currently active and assigned, after the
			// base hides its own buttons.
			if (null != zoomOutBtn && zoomOutBtn.gameObject.activeSelf)
			{
				zoomOutBtn.gameObject.SetActive(value: false);
			}
			if (null != zoomInBtn && zoomInBtn.gameObject.activeSelf)
			{
				zoomInBtn.gameObject.SetActive(value: false);
			}
			if (null != zoomValueText && zoomValueText.gameObject.activeSelf)
			{
				zoomValueText.gameObject.SetActive(value: false);
			}
			if (null != make360ModeBtn && make360ModeBtn.gameObject.activeSelf)
			{
				make360ModeBtn.gameObject.SetActive(value: false);
			}
			if (null != restore360ModeBtn && restore360ModeBtn.gameObject.activeSelf)
			{
				restore360ModeBtn.gameObject.SetActive(value: false);
			}
			if (null != resetZoomPanBtn && resetZoomPanBtn.gameObject.activeSelf)
			{
				resetZoomPanBtn.gameObject.SetActive(value: false);
			}
		}

		public override void SetAllBtnEnable(bool inEnable)
		{
			base.SetAllBtnEnable(inEnable);
			// The zoom buttons go through their checked setters. The 360 and reset buttons are set
			// directly when present, and the flat button through SetFlatBtnEnable.
			SetZoomInBtnEnable(inEnable);
			SetZoomOutBtnEnable(inEnable);
			make360ModeBtn?.SetBtnEnable(inEnable);
			restore360ModeBtn?.SetBtnEnable(inEnable);
			resetZoomPanBtn?.SetBtnEnable(inEnable);
			SetFlatBtnEnable(inEnable);
		}

		public override void SetupBtnsWhenOnBigScreen(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
		{
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenOnBigScreen][Enter] inIsOwnerSelf : " + inIsOwnerSelf + ", inIsSpaceOwnerOrMember : " + inIsSpaceOwnerOrMember + ", inIsDynamicSessionCreator : " + inIsDynamicSessionCreator);
			// The owner branch shows cast-to-screen, unpublish, close and flat. The second branch
			// shows the mirror button and close and flat, but not cast or unpublish. Others get
			// zoom controls and the mirror button, without close or flat.
			if (inIsOwnerSelf)
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: true);
				ShowUnlockTransformBtn(inShow: false);
				SwitchToOpenCastToScreenSubMenuBtn();
				SwitchToUnPublishBtn();
				SwitchToOpenScaleMenuBtn();
				ShowCloseBtn(inShow: true);
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				ShowFlatBtn(inShow: true);
				// Disabling after showing keeps these controls visible but not clickable while the
				// window is on the big screen.
				SetLockTransformBtnEnable(inEnable: false);
				// This goes through this class's override, so the private-limit hint is
				// re-evaluated here.
				SetUnPublishBtnEnable(inEnable: false);
				SetOpenScaleMenuBtnEnable(inEnable: false);
				SetFlatBtnEnable(inEnable: false);
			}
			else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: true);
				ShowUnlockTransformBtn(inShow: false);
				SwitchToOpenScaleMenuBtn();
				MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
				ShowCloseBtn(inShow: true);
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				ShowFlatBtn(inShow: true);
				SetLockTransformBtnEnable(inEnable: false);
				SetOpenScaleMenuBtnEnable(inEnable: false);
				SetFlatBtnEnable(inEnable: false);
			}
			else
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: true);
				ShowUnlockTransformBtn(inShow: false);
				SwitchToOpenScaleMenuBtn();
				MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				SetLockTransformBtnEnable(inEnable: false);
				SetOpenScaleMenuBtnEnable(inEnable: false);
				SetFlatBtnEnable(inEnable: false);
			}
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenOnBigScreen][Leave]");
		}

		public override void SetupBtnsWhenIsLockedTransform(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
		{
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenIsLockedTransform][Enter] inIsOwnerSelf : " + inIsOwnerSelf + ", inIsSpaceOwnerOrMember : " + inIsSpaceOwnerOrMember + ", inIsDynamicSessionCreator : " + inIsDynamicSessionCreator);
			// On a locked transform, the lock button is hidden and the unlock button is shown in
			// every branch.
			if (inIsOwnerSelf)
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: false);
				ShowUnlockTransformBtn(inShow: true);
				SwitchToOpenCastToScreenSubMenuBtn();
				SwitchToUnPublishBtn();
				SwitchToOpenScaleMenuBtn();
				ShowCloseBtn(inShow: true);
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				ShowFlatBtn(inShow: true);
				// The owner's cast, unpublish, scale, close and flat buttons stay visible but
				// disabled while the transform is locked.
				SetOpenCastToScreenMenuBtnEnable(inEnable: false);
				SetUnPublishBtnEnable(inEnable: false);
				SetOpenScaleMenuBtnEnable(inEnable: false);
				SetCloseBtnEnable(inEnable: false);
				SetFlatBtnEnable(inEnable: false);
			}
			else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: false);
				ShowUnlockTransformBtn(inShow: true);
				SwitchToOpenScaleMenuBtn();
				MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
				ShowCloseBtn(inShow: true);
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				ShowFlatBtn(inShow: true);
				SetOpenScaleMenuBtnEnable(inEnable: false);
				SetCloseBtnEnable(inEnable: false);
				SetFlatBtnEnable(inEnable: false);
			}
			else
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: false);
				ShowUnlockTransformBtn(inShow: true);
				SwitchToOpenScaleMenuBtn();
				MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				// Only in this branch is the unlock button itself disabled, so a user without
				// these roles cannot release the lock.
				SetUnLockTransformBtnEnable(inEnable: false);
				SetUnPublishBtnEnable(inEnable: false);
				SetOpenScaleMenuBtnEnable(inEnable: false);
			}
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenIsLockedTransform][Leave]");
		}

		public override void SetupBtnsWhenNotBigScreenAndNotLockTrans(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
		{
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenNotBigScreenAndNotLockTrans][Enter] inIsOwnerSelf : " + inIsOwnerSelf + ", inIsSpaceOwnerOrMember : " + inIsSpaceOwnerOrMember + ", inIsDynamicSessionCreator : " + inIsDynamicSessionCreator);
			// No button is disabled in the first two branches. The window is free to be moved, so
			// their controls keep whatever enable state they had.
			if (inIsOwnerSelf)
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: true);
				ShowUnlockTransformBtn(inShow: false);
				SwitchToOpenCastToScreenSubMenuBtn();
				SwitchToUnPublishBtn();
				SwitchToOpenScaleMenuBtn();
				ShowCloseBtn(inShow: true);
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				ShowFlatBtn(inShow: true);
			}
			else if (inIsSpaceOwnerOrMember || inIsDynamicSessionCreator)
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: true);
				ShowUnlockTransformBtn(inShow: false);
				SwitchToOpenScaleMenuBtn();
				MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
				ShowCloseBtn(inShow: true);
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				ShowFlatBtn(inShow: true);
			}
			else
			{
				ShowLowerControlBar(inShow: true);
				ShowLockTransformBtn(inShow: true);
				// ShowUnlockTransformBtn is not called in this branch, so the unlock button keeps
				// its earlier visibility.
				SwitchToOpenScaleMenuBtn();
				MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
				ShowZoomInBtn(inShow: true);
				ShowZoomOutBtn(inShow: true);
				ShowZoomValueText(inShow: true);
				ShowResetZoomPanBtn(inShow: true);
				// Users without a role see the lock button but cannot press it.
				SetLockTransformBtnEnable(inEnable: false);
			}
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenNotBigScreenAndNotLockTrans][Leave]");
		}

		public override void SetupBtnsWhenPrivate()
		{
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenPrivate][Enter]");
			ShowLowerControlBar(inShow: true);
			SwitchToOpenCastToScreenSubMenuBtn();
			SwitchToPublishBtn();
			SwitchToOpenScaleMenuBtn();
			ShowCloseBtn(inShow: true);
			ShowZoomInBtn(inShow: true);
			ShowZoomOutBtn(inShow: true);
			ShowZoomValueText(inShow: true);
			ShowResetZoomPanBtn(inShow: true);
			Debug.Log("[PDSStatusBarForPicWindowView][SetupBtnsWhenPrivate][Leave]");
		}
	}
}
