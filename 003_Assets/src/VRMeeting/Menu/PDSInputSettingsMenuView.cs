/*
 * A settings menu panel that relabels its text from the localization manager, mirrors toggle
 * states by swapping a normal and a pressed button object, and reveals extra setting groups for
 * the detected headset. ChangeLanguage looks up each label's key and keeps the current text when
 * the lookup comes back empty. EnableDeviceSpecificSettings only turns objects on, and for a
 * matched headset it starts a coroutine that sets the scroll bar after the frame ends.
 * DisableSettingsForVB hides a separate list of objects. The methods share no state beyond the
 * serialized scene references.
 */
using System.Collections;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
	public class PDSInputSettingsMenuView : MenuView
	{
		/// <summary>
		/// Each label takes its translated string only when the lookup is non-empty, so a missing
		/// key keeps the text already on the label instead of blanking it. A null label reference
		/// is skipped, but its key is still looked up.
		/// </summary>
		public void ChangeLanguage()
		{
			string textValue = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_General_Avatar");
			if (this.avatarText != null)
			{
				this.avatarText.text = ((!string.IsNullOrEmpty(textValue)) ? textValue : this.avatarText.text);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_General_AlwaysAskHeightChange");
			if (this.alwaysAskWhenDetectDifferentHeightText != null)
			{
				this.alwaysAskWhenDetectDifferentHeightText.text = ((!string.IsNullOrEmpty(textValue)) ? textValue : this.alwaysAskWhenDetectDifferentHeightText.text);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_General_FacialTracking");
			if (this.facialTrackingText != null)
			{
				this.facialTrackingText.text = ((!string.IsNullOrEmpty(textValue)) ? textValue : this.facialTrackingText.text);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_General_HandTracking_Category");
			if (this.handTrackingCategoryText != null)
			{
				this.handTrackingCategoryText.text = ((!string.IsNullOrEmpty(textValue)) ? textValue : this.handTrackingCategoryText.text);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_General_HandTracking");
			if (this.handTrackingText != null)
			{
				this.handTrackingText.text = ((!string.IsNullOrEmpty(textValue)) ? textValue : this.handTrackingText.text);
			}
			textValue = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_General_HandTracking_Detail");
			if (this.handTrackingDetailText != null)
			{
				this.handTrackingDetailText.text = ((!string.IsNullOrEmpty(textValue)) ? textValue : this.handTrackingDetailText.text);
			}
		}

		/// <summary>
		/// Shows exactly one of the two objects: on=true hides the normal button and shows the
		/// pressed one, and on=false does the reverse. Each object is null-checked on its own, so
		/// one missing reference doesn't stop the other from changing.
		/// </summary>
		public void ToggleAlwaysAskWhenDetectDifferentHeight(bool on)
		{
			if (this.alwaysAskWhenDetectDifferentHeightButton != null)
			{
				this.alwaysAskWhenDetectDifferentHeightButton.SetActive(!on);
			}
			if (this.alwaysAskWhenDetectDifferentHeightButtonPressed != null)
			{
				this.alwaysAskWhenDetectDifferentHeightButtonPressed.SetActive(on);
			}
		}

		public void ToggleFacialTracking(bool on)
		{
			if (this.facialTrackingButton != null)
			{
				this.facialTrackingButton.SetActive(!on);
			}
			if (this.facialTrackingButtonPressed != null)
			{
				this.facialTrackingButtonPressed.SetActive(on);
			}
		}

		/// <summary>
		/// Objects are only activated, never deactivated, so calling this again for another headset
		/// leaves the first headset's objects visible. A null array is skipped without error.
		/// </summary>
		public void EnableDeviceSpecificSettings(VRHeadSetDevice headsetDevice)
		{
			switch (headsetDevice)
			{
			case VRHeadSetDevice.VivePro:
				if (this.deviceSpecificSettingsVIVEPro != null)
				{
					for (int i = 0; i < this.deviceSpecificSettingsVIVEPro.Length; i++)
					{
						this.deviceSpecificSettingsVIVEPro[i].SetActive(true);
					}
				}
				break;
			case VRHeadSetDevice.VivePro2:
				if (this.deviceSpecificSettingsVIVEPro2 != null)
				{
					for (int i = 0; i < this.deviceSpecificSettingsVIVEPro2.Length; i++)
					{
						this.deviceSpecificSettingsVIVEPro2[i].SetActive(true);
					}
				}
				break;
			// Both Sunrise variants share the same list of objects.
			case VRHeadSetDevice.Sunrise:
			case VRHeadSetDevice.Sunrise15:
				if (this.deviceSpecificSettingsSUE != null)
				{
					for (int i = 0; i < this.deviceSpecificSettingsSUE.Length; i++)
					{
						this.deviceSpecificSettingsSUE[i].SetActive(true);
					}
				}
				break;
			case VRHeadSetDevice.Hubble:
				if (this.deviceSpecificSettingsHUE != null)
				{
					for (int i = 0; i < this.deviceSpecificSettingsHUE.Length; i++)
					{
						this.deviceSpecificSettingsHUE[i].SetActive(true);
					}
				}
				break;
			case VRHeadSetDevice.Eyra:
				if (this.deviceSpecificSettingsEyra != null)
				{
					for (int i = 0; i < this.deviceSpecificSettingsEyra.Length; i++)
					{
						this.deviceSpecificSettingsEyra[i].SetActive(true);
					}
				}
				break;
			// PureMacOS and any headset not listed return before the scroll reset, so the scroll
			// bar keeps its current value.
			case VRHeadSetDevice.PureMacOS:
				return;
			default:
				return;
			}
			// Reached only through a break in a matched case, even when that case's array was null
			// or empty.
			base.StartCoroutine(this.ResetScrollBarValue());
		}

		/// <summary>
		/// Hides every listed object and never shows them again; does nothing when the array is
		/// null.
		/// </summary>
		public void DisableSettingsForVB()
		{
			if (this.vbDisabledSettings != null)
			{
				for (int i = 0; i < this.vbDisabledSettings.Length; i++)
				{
					this.vbDisabledSettings[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Same swap as the other toggles: on=true shows the pressed object and hides the normal
		/// one.
		/// </summary>
		public void ToggleHandTracking(bool on)
		{
			if (this.handTrackingButton != null)
			{
				this.handTrackingButton.SetActive(!on);
			}
			if (this.handTrackingButtonPressed != null)
			{
				this.handTrackingButtonPressed.SetActive(on);
			}
		}

		/// <summary>
		/// Waits for the end of the frame so the value is set after the objects activated this
		/// frame are in place, then sets the scroll bar to 1, one end of its 0 to 1 range.
		/// </summary>
		private IEnumerator ResetScrollBarValue()
		{
			yield return new WaitForEndOfFrame();
			if (this.scrollBar != null)
			{
				this.scrollBar.value = 1f;
			}
			yield break;
		}

		/// <summary>
		/// ChangeLanguage passes these same keys as string literals, so renaming a key means
		/// changing both places.
		/// </summary>
		private const string alwaysAskWhenDetectDifferentHeightLocalizationKey = "STRING_SettingsMenu_General_AlwaysAskHeightChange";

		private const string avatarLocalizationKey = "STRING_SettingsMenu_General_Avatar";

		private const string facialTrackingLocalizationKey = "STRING_SettingsMenu_General_FacialTracking";

		private const string handTrackingCategoryLocalizationKey = "STRING_SettingsMenu_General_HandTracking_Category";

		private const string handTrackingLocalizationKey = "STRING_SettingsMenu_General_HandTracking";

		private const string handTrackingDetailLocalizationKey = "STRING_SettingsMenu_General_HandTracking_Detail";

		/// <summary>
		/// References assigned in the Inspector; every method null-checks them before use.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI avatarText;

		[SerializeField]
		private TextMeshProUGUI alwaysAskWhenDetectDifferentHeightText;

		[SerializeField]
		private TextMeshProUGUI facialTrackingText;

		[SerializeField]
		private TextMeshProUGUI handTrackingCategoryText;

		[SerializeField]
		private TextMeshProUGUI handTrackingText;

		[SerializeField]
		private TextMeshProUGUI handTrackingDetailText;

		/// <summary>
		/// Each toggle has a normal and a pressed object, and the toggle methods keep one of each
		/// pair active.
		/// </summary>
		[SerializeField]
		private GameObject alwaysAskWhenDetectDifferentHeightButton;

		[SerializeField]
		private GameObject alwaysAskWhenDetectDifferentHeightButtonPressed;

		[SerializeField]
		private GameObject facialTrackingButton;

		[SerializeField]
		private GameObject facialTrackingButtonPressed;

		[SerializeField]
		private GameObject handTrackingButton;

		[SerializeField]
		private GameObject handTrackingButtonPressed;

		/// <summary>
		/// Setting groups shown for each headset type by EnableDeviceSpecificSettings.
		/// </summary>
		[SerializeField]
		private GameObject[] deviceSpecificSettingsVIVEPro;

		[SerializeField]
		private GameObject[] deviceSpecificSettingsVIVEPro2;

		[SerializeField]
		private GameObject[] deviceSpecificSettingsSUE;

		[SerializeField]
		private GameObject[] deviceSpecificSettingsHUE;

		[SerializeField]
		private GameObject[] deviceSpecificSettingsEyra;

		[SerializeField]
		private Scrollbar scrollBar;

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private GameObject handTrackingSettingGroup;

		/// <summary>
		/// Objects hidden by DisableSettingsForVB.
		/// </summary>
		[SerializeField]
		private GameObject[] vbDisabledSettings;
	}
}
