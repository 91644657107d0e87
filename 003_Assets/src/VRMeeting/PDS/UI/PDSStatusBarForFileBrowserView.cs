/*
 * Status bar for the file browser panel, which sets its localized title on Start and again after
 * every settings change.
 */
namespace VRMeeting.PDS.UI
{
	using Events.PDS;
	using Menu.InteractionMenu;
	using UnityEngine;

	public class PDSStatusBarForFileBrowserView : PDSStatusBarBaseView
	{
		protected override void Start()
		{
			base.Start();
			SetupL10n();
		}

		/// <summary>
		/// Refreshes the title for any settings item, not only a language change.
		/// </summary>
		protected override void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
			base.OnPDSSettingsChangedEvent(inEvent);
			SetupL10n();
		}

		private void SetupL10n()
        {
			// The text is disabled, updated, mesh-rebuilt and re-enabled so that the new title
			// renders at once.
			if(null != titleText)
            {
				titleText.enabled = false;
				titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Panel_Title_FileBrowser");
				titleText.ForceMeshUpdate(true, false);
				titleText.enabled = true;
			}
        }
	}
}
