/*
 * View for the viewer's share-device-audio option: it shows or hides a title and a toggle, sets
 * the title text and sets the toggle state. Each method logs and returns when a reference it needs
 * is unassigned.
 */
using CallbackDefs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.Panel
{
	public class ViewerPDSPanelShareDeviceAudioView : IPDSPanelShareDeviceAudioView
	{
		public TextMeshProUGUI titleTxt;
		public Toggle toggle;

		public override void SetActive(bool isActive)
		{
			if(titleTxt == null || toggle == null)
			{
				Debug.Log("[ViewerPDSPanelShareDeviceAudioView][SetActive] titleTxt or toggle is null");
				return;
			}
			toggle.gameObject.SetActive(isActive);
			titleTxt.gameObject.SetActive(isActive);
		}

		public override void SetText(string txt)
		{
			if(titleTxt == null ){
				Debug.Log("[ViewerPDSPanelShareDeviceAudioView][SetText] titleTxt is null");
				return;
			}
			titleTxt.text = txt;

		}

		public override void SetToggleOn(bool isOn)
		{
			if(toggle == null){
				Debug.Log("[ViewerPDSPanelShareDeviceAudioView][SetToggleOn] toggle is null");
				return;
			}
			// SetIsOnWithoutNotify changes the toggle without firing its onValueChanged listeners,
			// so setting the state from code triggers no toggle handlers.
			toggle.SetIsOnWithoutNotify(isOn);
		}
	}
}
