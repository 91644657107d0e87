using UnityEngine;
using SmartLocalization;
using VRMeeting.Fonts;

namespace VRMeeting  {
	/// <summary>
	/// Picks the FontSettings asset for the SmartLocalization culture that is loaded at the time of
	/// the call.
	/// </summary>
	public class VRMeetingFontManager : MonoBehaviour
	{
        private static VRMeetingFontManager fontManager = null;

        [SerializeField] private FontSettings currentFontSettings;

        public static VRMeetingFontManager instance
        {
            get
            {
                // Unity's overloaded null test also treats a destroyed manager as missing, so the
                // scene is searched again. If none is active, this logs and returns null.
                if (!fontManager)
                {
                    fontManager = FindObjectOfType(typeof(VRMeetingFontManager)) as VRMeetingFontManager;

                    if (!fontManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingFontManager script on a GameObject in your scene.");
                    }
                }

                return fontManager;
            }
        }

        public FontSettings CurrentFontSettings { get => currentFontSettings;}

		/// <summary>
		/// Runs once. After a language switch, LoadCurrentFontSettings must be called again to
		/// follow it.
		/// </summary>
		void Awake()
		{
            LoadCurrentFontSettings();
        }

        public void LoadCurrentFontSettings()
        {
            SmartCultureInfo culture = LanguageManager.Instance.CurrentlyLoadedCulture;
            Debug.Log("[VRMeetingFontManager::LoadCurrentFontSettings] Current language: " + culture.languageCode);

            switch (culture.languageCode)
            {
                case "en-US":
                    currentFontSettings = Resources.Load("FontSettings/FontSettings_en-US") as FontSettings;
                    break;
                case "zh-TW":
                    currentFontSettings = Resources.Load("FontSettings/FontSettings_zh_TW") as FontSettings;
                    break;
                case "ja-JP":
                    currentFontSettings = Resources.Load("FontSettings/FontSettings_ja-JP") as FontSettings;
                    break;
                case "ko-KR":
                    currentFontSettings = Resources.Load("FontSettings/FontSettings_ko-KR") as FontSettings;
                    break;
                // Any unlisted language code falls back to the en-US settings.
                default:
                    currentFontSettings = Resources.Load("FontSettings/FontSettings_en-US") as FontSettings;
                    break;
            }
        }
	}

} // namespace VRMeeting
