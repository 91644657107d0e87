/*
 * Shows a co-owner's avatar and a localized "remove" hint on a status-bar icon.
 * LoadAndShowAvatarIcon asks the avatar snapshot manager for the user's snapshot and passes it two
 * callbacks. On success the texture is applied to the icon material and the avatar object is
 * shown; on failure the default icon is shown instead. SetupL10n builds the hint from a localized
 * template and the name stored by SetUserName. While the component is enabled, the hint is rebuilt
 * whenever the language setting changes.
 */
using System;
using System.Linq;

namespace VRMeeting.PDS.UI
{
	using Events.PDS;
	using Menu.InteractionMenu;
	using Users;
	using UnityEngine;

	public class PDSStatusBarCoOwnerIconView : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer avatarIcon;
		[SerializeField]
		private GameObject avatarIconGo;
		[SerializeField]
		private GameObject defaultAvatarIconGo;

		[SerializeField]
		private TMPro.TextMeshProUGUI btnHintText;
		private string coOwnerName = "";

		/// <summary>
		/// The subscription lasts only while the component is enabled, because OnDisable removes
		/// the same handler; a disabled icon therefore misses language changes until SetupL10n is
		/// called again.
		/// </summary>
		private void OnEnable()
		{
			CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
				
		}

		private void OnDisable()
		{
			CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
		}

		/// <summary>
		/// Call this after SetUserName, since the name is read only here. For example, a template
		/// "Remove {0}" with the name "Guest" gives "Remove Guest". Before any name is set, the
		/// placeholder becomes empty text.
		/// </summary>
		public void SetupL10n()
        {
			if (null != btnHintText)
			{
				string tempStr = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_RemoveCoOwnerBtn_HintText");
				Debug.Log("[PDSStatusBarCoOwnerIconView][SetupL10n] tempStr : " + tempStr);
				if (tempStr.Contains("{0}"))
				{
					btnHintText.text = string.Format(tempStr, coOwnerName);
				}
				else
				{
					btnHintText.text = tempStr;
				}
			}
		}

		private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
			if (null != inEvent &&  inEvent.settingItemId == SettingsItemId.Language)
            {
				SetupL10n();
            }
        }

        public void LoadAndShowAvatarIcon(User inUser)
		{
			Debug.Log("[PDSStatusBarCoOwnerIconView][LoadAndShowAvatarIcon][Enter]");
			if (null != inUser)
			{
				Debug.Log("[PDSStatusBarCoOwnerIconView][LoadAndShowAvatarIcon] Try to load icon for user : " + SyncStringUtils.GetHideString(inUser.Profile.Name, 1));
				VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(inUser, OnLoadedAvatarSucceed, OnLoadedAvatarFailed);
			}
			else
			{
				Debug.LogError("[PDSStatusBarCoOwnerIconView][LoadAndShowAvatarIcon] inUser is null");
			}
			Debug.Log("[PDSStatusBarCoOwnerIconView][LoadAndShowAvatarIcon][Leave]");
		}

		private void OnLoadedAvatarSucceed(Texture2D inTexture, int inGenderIdx, bool inIsDefaultAvatar)
		{
			Debug.Log("[PDSStatusBarCoOwnerIconView][OnLoadedAvatarSucceed]");
			if (null != inTexture)
			{
				Debug.Log("[PDSStatusBarCoOwnerIconView][OnLoadedAvatarSucceed] Texture width : " + inTexture.width + ", height : " + inTexture.height);
			}
			else
			{
				Debug.LogError("[PDSStatusBarCoOwnerIconView][OnLoadedAvatarSucceed] Texture is null");
			}
			// This runs even when the texture is null; the null case only changes what is logged.
			VRMeetingAvatarSnapshotManager.SetupAvatarTexture(inTexture, avatarIcon.material, inGenderIdx, inIsDefaultAvatar);

			// The avatar and default-icon objects are kept mutually exclusive, and the failure
			// callback flips them the other way.
			avatarIconGo.SetActive(true);
			defaultAvatarIconGo.SetActive(false);
		}

		private void OnLoadedAvatarFailed(string inErrMsg)
		{
			Debug.LogError("[PDSStatusBarCoOwnerIconView][OnLoadedAvatarFailed] Err : " + inErrMsg);

			avatarIconGo.SetActive(false);
			defaultAvatarIconGo.SetActive(true);
		}

		public void SetUserName(string inName)
        {
			this.coOwnerName = inName;
        }
	}
}
