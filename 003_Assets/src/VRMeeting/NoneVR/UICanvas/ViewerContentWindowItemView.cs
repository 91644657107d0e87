/*
 * Fills in one entry of a content-window list: its name, description, type icon and thumbnail, and
 * whether its cast hint, view/share, flat, 360, close and overlay elements are shown. Callers push
 * each value through a separate setter, and the view keeps no state of its own beyond the
 * Inspector references. Most setters do nothing when a reference is unassigned. Visibility changes
 * go through SetGameObjectActive, and button captions are reloaded from the localization manager
 * whenever OnLanguageChange is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas {
	public class ViewerContentWindowItemView : MenuView {
		[SerializeField] private RawImage itemThumbnail;
		[SerializeField] private Image contentIconImage;
		[SerializeField] private GameObject castHintObject;
		[SerializeField] private TextMeshProUGUI contentWindowNameText;
		[SerializeField] private TextMeshProUGUI contentWindowDescriptionText;

		[SerializeField] private Sprite[] contentIconTextures;
		[SerializeField] private GameObject viewShareButtonObject;
		[SerializeField] private GameObject viewFlatButtonObject;
		[SerializeField] private GameObject view360ButtonObject;
		[SerializeField] private GameObject closeShareButtonObject;

		[SerializeField] private TextMeshProUGUI viewShareButtonText;
		[SerializeField] private TextMeshProUGUI viewFlatButtonText;
		[SerializeField] private TextMeshProUGUI view360ButtonText;
		[SerializeField] private TextMeshProUGUI closeShareButtonText;

		[SerializeField] private GameObject overlayUiObject;

		/// <summary>
		/// Reads each caption from the current language on every call, so it must be called again
		/// after a language switch; captions are not set until the first call.
		/// </summary>
		public void OnLanguageChange()
		{
			SetText(viewShareButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Btn_View"));
			SetText(closeShareButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Close"));
			SetText(viewFlatButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_ContentView_Open_Image_Flat"));
			SetText(view360ButtonText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_ContentView_Open_Image_360"));
		}

		public void SetContentWindowName(string value)
		{
			SetText(contentWindowNameText,value);
		}

		public void SetContentWindowDescription(string value)
		{
			SetText(contentWindowDescriptionText,value);
		}

		/// <summary>
		/// The enum value is cast to int and used directly as an index into contentIconTextures, so
		/// the sprite array's order must match the ContentItemType values. For example, a type
		/// whose value is 2 shows contentIconTextures[2]. An empty slot leaves the current sprite
		/// in place.
		/// </summary>
		public void SetContentWindowType(ContentItemType type)
		{
			if(contentIconImage != null && contentIconTextures != null
			&& contentIconTextures[(int)type] != null)
			{
				contentIconImage.sprite = contentIconTextures[(int)type];
			}
		}

		/// <summary>
		/// A null texture only logs, and the previous thumbnail and its active state stay as they
		/// were. A non-null texture both replaces the image and activates the thumbnail object, so
		/// the thumbnail can start hidden until one arrives.
		/// </summary>
		public void SetThumbnail(Texture2D tex)
		{
			if(tex != null)
			{
				itemThumbnail.texture = tex;
				itemThumbnail.gameObject.SetActive(true);
			}
			else
			{
				Debug.Log("[ViewerContentWindowItemView::SetThumbnail] texture is null");
			}
		}

		public void SetCastHintIconVisible(bool value)
		{
			if(castHintObject != null && castHintObject.activeSelf != value)
			{
				castHintObject.SetActive(value);
			}
		}

		public void SetViewShareButtonVisible(bool value)
		{
			SetGameObjectActive(viewShareButtonObject, value);
		}

		public void SetViewFlatButtonVisible(bool value)
		{
			SetGameObjectActive(viewFlatButtonObject, value);
		}

		public void SetView360ButtonVisible(bool value)
		{
			SetGameObjectActive(view360ButtonObject, value);
		}

		public void SetCloseShareButtonVisible(bool value)
		{
			SetGameObjectActive(closeShareButtonObject, value);
		}

		public void SetOverlayUiObjectVisible(bool value)
		{
			SetGameObjectActive(overlayUiObject, value);
		}

		private void SetText(TextMeshProUGUI textPro, string value)
		{
			if(textPro != null)
			{
				textPro.SetText(value);
			}
		}

		/// <summary>
		/// Calls SetActive only when the requested state differs from activeSelf, so repeated calls
		/// with the same value do no work; a missing reference is skipped.
		/// </summary>
		private void SetGameObjectActive(GameObject obj, bool value)
		{
			if(obj != null && obj.activeSelf != value)
			{
				obj.SetActive(value);
			}
		}
	}
}
