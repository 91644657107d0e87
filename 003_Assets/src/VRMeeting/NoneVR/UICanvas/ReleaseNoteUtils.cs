using SmartLocalization;
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Reads the release note text shipped in Resources (one file a language, an English one as the fallback).
    /// </summary>
    public static class ReleaseNoteUtils
    {
        private const string RELEASE_NOTE_PATH = "ReleaseNote/ReleaseNote";

        /// <summary>
        /// Loads the release note; by the current language when asked and found, else the default one.
        /// </summary>
        public static bool LoadNoteFile(out string noteText, bool byCurrentLanguage)
        {
            // The text stays empty whenever false is returned.
            noteText = string.Empty;
            TextAsset noteAsset = null;
            // These null checks let the method run before localization is ready. It then falls
            // back to the default file.
            if (byCurrentLanguage && LanguageManager.Instance != null && LanguageManager.Instance.CurrentlyLoadedCulture != null)
            {
                // For example, languageCode "fr" loads "ReleaseNote/ReleaseNote_fr". A missing
                // file falls through to the default.
                noteAsset = Resources.Load<TextAsset>(RELEASE_NOTE_PATH + "_" + LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            }
            if (noteAsset == null)
            {
                noteAsset = Resources.Load<TextAsset>(RELEASE_NOTE_PATH);
            }
            if (noteAsset == null)
            {
                Debug.LogWarning("[ReleaseNoteUtils::LoadNoteFile] Release note not found.");
                // False only when neither the language file nor the default file exists.
                return false;
            }
            noteText = noteAsset.text;
            return true;
        }
    }
}
