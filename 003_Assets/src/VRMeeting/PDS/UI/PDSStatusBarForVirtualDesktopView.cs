using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI
{
	// Status bar of a virtual desktop window.
	public class PDSStatusBarForVirtualDesktopView : PDSStatusBarBaseView
	{
		[SerializeField] private InteractButton refreshBtn;

		/// <summary>
		/// Set by SetNotSwitchToUnPublishOnce and consumed by the next OnPublishBtnClick. It stays
		/// set until such a click arrives.
		/// </summary>
		private bool notSwitchToUnPublishOnce;

		// The next publish click is skipped once (publishing was refused, e.g. the cast data limit is reached).
		public void SetNotSwitchToUnPublishOnce()
		{
			this.notSwitchToUnPublishOnce = true;
		}

		public override void OnPublishBtnClick()
		{
			if (this.notSwitchToUnPublishOnce)
			{
				// The flag is cleared before returning, so only one click is swallowed. The click
				// after it reaches the base again.
				this.notSwitchToUnPublishOnce = false;
				return;
			}
			base.OnPublishBtnClick();
		}

		public void UnCastToScreenBtnToNormal(int screenIndex)
		{
			Debug.Log($"[PDSStatusBarForVirtualDesktopView][UnCastToScreenBtnToNormal] screenIndex:{screenIndex}");
			castToScreenSubMenu.ShowCastBtn(screenIndex);
			castToScreenSubMenu.SwitchToOpenCastToScreenSubMenuBtn();
		}

		// A window published by another user can be refreshed by its receivers.
		public void ShowReceiverRefreshBtn()
		{
			Debug.Log("[PDSStatusBarForVirtualDesktopView][ShowReceiverRefreshBtn]");
			if (this.refreshBtn != null)
			{
				this.refreshBtn.gameObject.SetActive(true);
			}
		}

		// The remote device is gone: only closing the window is left.
		public void SetAllBtnsDisabled()
		{
			Debug.Log("[PDSStatusBarForVirtualDesktopView][SetAllBtnsDisabled]");
			this.SetPublishBtnEnable(false);
			this.SetCastRootBtnEnable(false);
			this.SetOpenCastToScreenMenuBtnEnable(false);
			this.SetLockTransformBtnEnable(false);
			this.SetUnLockTransformBtnEnable(false);
			this.SetFlatBtnEnable(false);
			this.SetOwnerControlableBtnsEnable(false);
			// The refresh button is hidden rather than disabled. A null reference is skipped.
			if (this.refreshBtn != null)
			{
				this.refreshBtn.gameObject.SetActive(false);
			}
		}
	}
}
