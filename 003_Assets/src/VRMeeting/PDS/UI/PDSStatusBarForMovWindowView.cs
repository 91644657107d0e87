/*
 * Status bar for a movie window. It extends the base status bar with playback controls (reload,
 * replay, play, pause, stop, mute, unmute), progress and volume bars, and two 360-video buttons.
 * The three SetupBtnsWhen overrides pick which controls are visible and which are disabled. The
 * choice depends on three flags: whether the local user owns the item, is a space owner or member,
 * or is the dynamic session creator. Several base overrides also forward the same call to the 360
 * sphere's control view, so that panel tracks publish, cast and owner-name state. While enabled,
 * the bar listens for session-creator changes and then rebuilds its buttons.
 */
namespace VRMeeting.PDS.UI
{
	using Events.PDS;
	using JalveVik;
	using Menu.InteractionMenu;
	using VRMeeting.UI.PDS;
	using Users;
	using Altatro.VFB.Events;
	using UnityEngine;

	public class PDSStatusBarForMovWindowView : PDSStatusBarBaseView
	{
		/// <summary>
		/// The 360 button and its twin on the request-end status bar are toggled together by
		/// EnableVideo360Btn.
		/// </summary>
		[SerializeField]
		private GameObject video360Btn;

		[SerializeField]
		private TMPro.TextMeshProUGUI enter360ModeBtnHintText;

		[SerializeField]
		private GameObject video360BtnOnRequestEndStatusBar;

		[SerializeField]
		private TMPro.TextMeshProUGUI enter360ModeBtnHintTextOnRequestEndStatusBar;

		[SerializeField]
		private TMPro.TextMeshProUGUI reloadBtnHintText;

		[SerializeField]
		private TMPro.TextMeshProUGUI playBtnHintText;
		[SerializeField]
		private TMPro.TextMeshProUGUI pauseBtnHintText;
		[SerializeField]
		private TMPro.TextMeshProUGUI stopBtnHintText;

		[SerializeField]
		private TMPro.TextMeshProUGUI muteBtnHintText;

		[SerializeField]
		private TMPro.TextMeshProUGUI unmuteBtnHintText;

		[SerializeField]
		private GameObject[] hideControlBarElementsOnRequestSide;

		/// <summary>
		/// Each playback control is null-checked before use, so any of them may be left unassigned.
		/// </summary>
		[SerializeField]
		private InteractButton reloadBtn;
		[SerializeField]
		private InteractButton replayBtn;
		[SerializeField]
		private InteractButton playBtn;
		[SerializeField]
		private InteractButton pauseBtn;
		[SerializeField]
		private InteractButton stopBtn;
		[SerializeField]
		private InteractButton muteBtn;
		[SerializeField]
		private InteractButton unmuteBtn;

		[SerializeField]
		private GameObject progressBar;

		[SerializeField]
		private GameObject volumeBar;

		private bool is360Video;
		/// <summary>
		/// The base subscriptions are set up first, then the extra session-creator listener is
		/// added; OnDisable removes it again, so the listener lives only while the component is
		/// enabled.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			CommonComponent.EventBus.StartListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			CommonComponent.EventBus.StopListeningEvent<VfbSelfUserDynamicSessionCreatorChangedEvent>(OnVfbSelfUserDynamicSessionCreatorChangedEvent);
		}

		/// <summary>
		/// The event payload is ignored. A creator change can move the local user into or out of
		/// the session-creator tier of the setup methods, so the buttons are rebuilt through the
		/// inherited ownership-based setup.
		/// </summary>
		private void OnVfbSelfUserDynamicSessionCreatorChangedEvent(VfbSelfUserDynamicSessionCreatorChangedEvent inEvent)
		{
			Debug.Log("[PDSStatusBarForMovWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Enter]");
			SetupBtnsBasedOnOwnershipBigScrn();
			Debug.Log("[PDSStatusBarForMovWindowView][OnVfbSelfUserDynamicSessionCreatorChangedEvent][Leave]");
		}

		/// <summary>
		/// The base hint texts are set first. Each label here is optional and skipped when
		/// unassigned, and both 360 hint labels share one key.
		/// </summary>
		protected override void SetupL10nHintTexts()
		{
			base.SetupL10nHintTexts();

			if(null != enter360ModeBtnHintText)
            {
				enter360ModeBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_Enter360ModeBtn_Hint");
			}

			if (null != enter360ModeBtnHintTextOnRequestEndStatusBar)
			{
				enter360ModeBtnHintTextOnRequestEndStatusBar.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_Enter360ModeBtn_Hint");
			}

			if (null != reloadBtnHintText)
			{
				reloadBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebPage_ReloadBtn_Hint");
			}
			if (null != playBtnHintText)
			{
				playBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_PlayBtn_Hint");
			}
			if(null != pauseBtnHintText)
            {
				pauseBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_PauseBtn_Hint");
			}
			if (null != stopBtnHintText)
			{
				stopBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_StopBtn_Hint");
			}
			if(null != muteBtnHintText)
            {
				muteBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_MuteBtn_Hint");
			}
			if (null != unmuteBtnHintText)
			{
				unmuteBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_UnmuteBtn_Hint");
			}

		}

		/// <summary>
		/// The base is not called, so for movie files this override replaces the base up-sell
		/// behaviour with a log line only.
		/// </summary>
		public override void ShowUpSellBtns()
		{
			Debug.Log("[PDSStatusBarForMovWindowView][ShowUpSellBtns] Free user can use publish btn for movie file");
		}

		/// <summary>
		/// Restores the cast button for the given screen index, then returns the cast submenu to
		/// its "open" button.
		/// </summary>
		public void UnCastToScreenBtnToNormal(int screenIndex) 
		{
			Debug.Log($"[PDSStatusBarForMovWindowView][UnCastToScreenBtnToNormal] screenIndex:{screenIndex}");
			castToScreenSubMenu.ShowCastBtn(screenIndex);
			castToScreenSubMenu.SwitchToOpenCastToScreenSubMenuBtn();
		}

		/// <summary>
		/// This and the next three overrides apply the base change first and then repeat it on the
		/// 360 control view, so both panels show the same state. Video360SphereManager.Instance
		/// must therefore exist whenever they run.
		/// </summary>
		public override void SwitchToPublishBtn()
		{
			Debug.Log("[PDSStatusBarForMovWindowView][SwitchToPublishBtn]");
			base.SwitchToPublishBtn();
			Video360SphereManager.Instance.ControlView.SwitchToPublishBtn();
		}

		public override void SwitchToOpenCastToScreenSubMenuBtn()
		{
			Debug.Log("[PDSStatusBarForMovWindowView][SwitchToOpenCastToScreenSubMenuBtn]");
			base.SwitchToOpenCastToScreenSubMenuBtn();
			Video360SphereManager.Instance.ControlView.SwitchToOpenCastToScreenSubMenuBtn();
		}

		public override void SwitchToPublishBtnLock()
		{
			Debug.Log("[PDSStatusBarForMovWindowView][SwitchToPublishBtnLock]");
			base.SwitchToPublishBtnLock();
			Video360SphereManager.Instance.ControlView.SwitchToPublishBtnLock();
		}

		public override void SwitchToOpenCastToScreenSubMenuLock()
		{
			Debug.Log("[PDSStatusBarForMovWindowView][SwitchToOpenCastToScreenSubMenuLock]");
			base.SwitchToOpenCastToScreenSubMenuLock();
			Video360SphereManager.Instance.ControlView.SwitchToOpenCastToScreenSubMenuLock();
		}

		/// <summary>
		/// The owner name is mirrored to the 360 control view as well.
		/// </summary>
		public override void SetOwnerName(string inStr)
		{
			base.SetOwnerName(inStr);
			Video360SphereManager.Instance.ControlView.SetOwnerName(inStr);
		}

		public override void ReEnableOwnerName()
		{
			base.ReEnableOwnerName();
			Video360SphereManager.Instance.ControlView.ReEnableOwnerName();
		}

		/// <summary>
		/// Stores the flag and shows or hides both 360 buttons to match it.
		/// </summary>
		public void SetVideoIs360(bool is360Video)
        {
			Debug.Log($"[PDSStatusBarForMovWindowView][SetVideoIs360] is360Video:{is360Video}");
			this.is360Video = is360Video;
			EnableVideo360Btn(is360Video);
        }

		/// <summary>
		/// Toggles both 360 buttons without changing the stored 360 flag.
		/// </summary>
		public void EnableVideo360Btn(bool isEnable)
        {
			if(video360Btn != null)
            {
				video360Btn.SetActive(isEnable);
			}
			if (video360BtnOnRequestEndStatusBar != null)
			{
				video360BtnOnRequestEndStatusBar.SetActive(isEnable);
			}
		}

		public override void ShowLowerControlBar(bool inShow)
		{
		}

		/// <summary>
		/// Each Show helper skips SetActive when the object is already in the requested state, and
		/// does nothing when the reference is unassigned.
		/// </summary>
		private void ShowReloadBtn(bool inShow)
		{
			if (null != reloadBtn)
			{
				if (this.reloadBtn.gameObject.activeSelf != inShow)
				{
					this.reloadBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowReplayBtn(bool inShow)
		{
			if (null != replayBtn)
			{
				if (this.replayBtn.gameObject.activeSelf != inShow)
				{
					this.replayBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowPlayBtn(bool inShow)
		{
			if (null != playBtn)
			{
				if (this.playBtn.gameObject.activeSelf != inShow)
				{
					this.playBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowPauseBtn(bool inShow)
		{
			if (null != pauseBtn)
			{
				if (this.pauseBtn.gameObject.activeSelf != inShow)
				{
					this.pauseBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowStopBtn(bool inShow)
		{
			if (null != stopBtn)
			{
				if (this.stopBtn.gameObject.activeSelf != inShow)
				{
					this.stopBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowMuteBtn(bool inShow)
		{
			if (null != muteBtn)
			{
				if (this.muteBtn.gameObject.activeSelf != inShow)
				{
					this.muteBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowUnmuteBtn(bool inShow)
		{
			if (null != unmuteBtn)
			{
				if (this.unmuteBtn.gameObject.activeSelf != inShow)
				{
					this.unmuteBtn.gameObject.SetActive(inShow);
				}
			}
		}

		private void ShowProgressBar(bool inShow)
        {
			if (null != progressBar)
			{
				if (this.progressBar.activeSelf != inShow)
				{
					this.progressBar.SetActive(inShow);
				}
			}
		}

		private void ShowVolumeBar(bool inShow)
		{
			if (null != volumeBar)
			{
				if (this.volumeBar.activeSelf != inShow)
				{
					this.volumeBar.SetActive(inShow);
				}
			}
		}

		/// <summary>
		/// After the base applies the enable state, the unpublish button's hint-when-disabled
		/// option is turned off. Every setup method that disables unpublish goes through this
		/// override.
		/// </summary>
		public override void SetUnPublishBtnEnable(bool inEnable)
		{
			base.SetUnPublishBtnEnable(inEnable);

			if(null != unPublishBtn)
            {
				unPublishBtn.SetEnableHintWhenDisabled(false);

			}
		}

		/// <summary>
		/// In this class, replay, pause, stop and unmute are only ever hidden, here. The setup
		/// methods below show play and mute but never those four.
		/// </summary>
		public override void HideAllButtons()
		{
			base.HideAllButtons();

			ShowReloadBtn(false);
			ShowReplayBtn(false);
			ShowPlayBtn(false);
			ShowPauseBtn(false);
			ShowStopBtn(false);
			ShowMuteBtn(false);
			ShowUnmuteBtn(false);

			ShowProgressBar(false);
			ShowVolumeBar(false);
		}

		/// <summary>
		/// This changes interactivity only; visibility is left as it is.
		/// </summary>
		public override void SetAllBtnEnable(bool inEnable)
		{
			base.SetAllBtnEnable(inEnable);

			if (null != reloadBtn)
            {
				reloadBtn.SetBtnEnable(inEnable);
			}

			if (null != replayBtn)
			{
				replayBtn.SetBtnEnable(inEnable);
			}

			if (null != playBtn)
			{
				playBtn.SetBtnEnable(inEnable);
			}

			if (null != pauseBtn)
			{
				pauseBtn.SetBtnEnable(inEnable);
			}

			if (null != stopBtn)
			{
				stopBtn.SetBtnEnable(inEnable);
			}

			if (null != muteBtn)
			{
				muteBtn.SetBtnEnable(inEnable);
			}

			if (null != unmuteBtn)
			{
				unmuteBtn.SetBtnEnable(inEnable);
			}
		}

		/// <summary>
		/// Three tiers of visibility. The owner also gets the cast submenu and unpublish; the space
		/// owner, member or session creator gets close and the mirror button; everyone else gets
		/// the mirror button but no close. Buttons a tier does not show are not hidden here, so
		/// they keep their earlier state unless something like HideAllButtons cleared them. This
		/// method only disables buttons and never re-enables them; re-enabling needs something like
		/// SetAllBtnEnable(true).
		/// </summary>
		public override void SetupBtnsWhenOnBigScreen(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
		{
			// 刷新不同人權限功能所有按鈕顯示
			if (inIsOwnerSelf)
			{
				// 有鎖住Cloud Item的權限
				ShowLowerControlBar(true);
				ShowLockTransformBtn(true);
				ShowUnlockTransformBtn(false);
				// This goes through the override above, so the 360 control view switches as well.
				SwitchToOpenCastToScreenSubMenuBtn();
				ShowUnPublishBtn(true);
				SwitchToOpenScaleMenuBtn();

				ShowReloadBtn(true);
				ShowCloseBtn(true);
				ShowPlayBtn(true);
				ShowProgressBar(true);
				ShowMuteBtn(true);
				ShowVolumeBar(true);

                // 不能解除自己現有的獨佔權限
                SetLockTransformBtnEnable(false);
				// Unpublish stays visible but disabled while the item is on the big screen.
				SetUnPublishBtnEnable(false);
				SetOpenScaleMenuBtnEnable(false);

			}
			else
			{
				// Either flag alone is enough for this tier; for example, a session creator who is
				// not a member still gets the close button.
				if (inIsSpaceOwnerOrMember | inIsDynamicSessionCreator)
				{
					ShowLowerControlBar(true);
					ShowLockTransformBtn(true);
					ShowUnlockTransformBtn(false);
					SwitchToOpenScaleMenuBtn();
					ShowReloadBtn(true);
					// The mirror window button is offered only in the non-owner tiers.
					MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
					ShowCloseBtn(true);
					ShowPlayBtn(true);
					ShowProgressBar(true);
					ShowMuteBtn(true);
					ShowVolumeBar(true);

					// 不能解除別人現有的獨佔權限
					SetLockTransformBtnEnable(false);
					SetOpenScaleMenuBtnEnable(false);
				}
				else
				{
					// Same as the tier above minus the close button.
					ShowLowerControlBar(true);
					ShowLockTransformBtn(true);
					ShowUnlockTransformBtn(false);
					SwitchToOpenScaleMenuBtn();
					ShowReloadBtn(true);
					MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
					ShowPlayBtn(true);
					ShowProgressBar(true);
					ShowMuteBtn(true);
					ShowVolumeBar(true);

					// 不能解除別人現有的獨佔權限
					SetLockTransformBtnEnable(false);
					SetOpenScaleMenuBtnEnable(false);

				}
			}
		}

		/// <summary>
		/// Same tiers as the big-screen case, but the lock button is swapped for the unlock button.
		/// The owner keeps unlock enabled while cast, unpublish, scale and close are disabled.
		/// </summary>
		public override void SetupBtnsWhenIsLockedTransform(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
		{
			// 刷新不同人權限功能所有按鈕顯示
			if (inIsOwnerSelf)
			{
				ShowLowerControlBar(true);
				ShowLockTransformBtn(false);
				ShowUnlockTransformBtn(true);
				SwitchToOpenCastToScreenSubMenuBtn();
				ShowUnPublishBtn(true);
				SwitchToOpenScaleMenuBtn();

				ShowReloadBtn(true);
				ShowCloseBtn(true);
				ShowPlayBtn(true);
				ShowProgressBar(true);
				ShowMuteBtn(true);
				ShowVolumeBar(true);

                // 不能重複點擊自己現有的獨佔權限
                SetOpenCastToScreenMenuBtnEnable(false);
				SetUnPublishBtnEnable(false);
				SetOpenScaleMenuBtnEnable(false);
				SetCloseBtnEnable(false);
			}
			else
			{
				// This tier can still use unlock; only scale and close are disabled.
				if (inIsSpaceOwnerOrMember | inIsDynamicSessionCreator)
				{
					ShowLowerControlBar(true);
					ShowLockTransformBtn(false);
					ShowUnlockTransformBtn(true);
					SwitchToOpenScaleMenuBtn();
					ShowReloadBtn(true);
					MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
					ShowCloseBtn(true);
					ShowPlayBtn(true);
					ShowProgressBar(true);
					ShowMuteBtn(true);
					ShowVolumeBar(true);

					// 不能解除別人現有的獨佔權限
					SetOpenScaleMenuBtnEnable(false);
					SetCloseBtnEnable(false);
				}
				else
				{
					ShowLowerControlBar(true);
					ShowLockTransformBtn(false);
					ShowUnlockTransformBtn(true);
					SwitchToOpenScaleMenuBtn();
					ShowReloadBtn(true);
					MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
					ShowPlayBtn(true);
					ShowProgressBar(true);
					ShowMuteBtn(true);
					ShowVolumeBar(true);

					// Users outside both tiers see unlock but cannot use it, so only the owner,
					// space owners, members or the session creator can release the lock.
					SetUnLockTransformBtnEnable(false);
					SetOpenScaleMenuBtnEnable(false);

				}
			}
		}

		/// <summary>
		/// Free placement. The owner and the middle tier get every shown button with nothing
		/// disabled; only the lowest tier has lock disabled.
		/// </summary>
		public override void SetupBtnsWhenNotBigScreenAndNotLockTrans(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
		{
			// 刷新不同人權限功能所有按鈕顯示
			if (inIsOwnerSelf)
			{
				ShowLowerControlBar(true);
				ShowLockTransformBtn(true);
				ShowUnlockTransformBtn(false);
				SwitchToOpenCastToScreenSubMenuBtn();
				ShowUnPublishBtn(true);
				SwitchToOpenScaleMenuBtn();

				ShowReloadBtn(true);
				ShowCloseBtn(true);
				ShowPlayBtn(true);
				ShowProgressBar(true);
				ShowMuteBtn(true);
				ShowVolumeBar(true);
       
            }
			else
			{
				if (inIsSpaceOwnerOrMember | inIsDynamicSessionCreator)
				{
					ShowLowerControlBar(true);
					ShowLockTransformBtn(true);
					ShowUnlockTransformBtn(false);
					SwitchToOpenScaleMenuBtn();
					ShowReloadBtn(true);
					MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
					ShowCloseBtn(true);
					ShowPlayBtn(true);
					ShowProgressBar(true);
					ShowMuteBtn(true);
					ShowVolumeBar(true);
				}
				else
				{
					ShowLowerControlBar(true);
					ShowLockTransformBtn(true);
					ShowUnlockTransformBtn(false);
					SwitchToOpenScaleMenuBtn();
					ShowReloadBtn(true);
					MirrorBtnsView.SwitchToOpenMirrorWindowBtn();
					ShowPlayBtn(true);
					ShowProgressBar(true);
					ShowMuteBtn(true);
					ShowVolumeBar(true);

					// 禁止解佔權限
					SetLockTransformBtnEnable(false);
				}
			}
		}

		/// <summary>
		/// No ownership flags are involved. A private item offers publish rather than unpublish,
		/// plus the cast submenu and close; lock, unlock and reload are not touched.
		/// </summary>
		public override void SetupBtnsWhenPrivate()
		{
			// 該物件仍是PRIVATE狀態
			// 刷新功能所有按鈕顯示
			ShowLowerControlBar(true);
			// Both switch calls go through the overrides above, so the 360 control view is updated
			// too.
			SwitchToOpenCastToScreenSubMenuBtn();
			SwitchToPublishBtn();
			SwitchToOpenScaleMenuBtn();
			ShowCloseBtn(true);
			ShowPlayBtn(true);
			ShowProgressBar(true);
			ShowMuteBtn(true);
			ShowVolumeBar(true);
        }
    }
}
