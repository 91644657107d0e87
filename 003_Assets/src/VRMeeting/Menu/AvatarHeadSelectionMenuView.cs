using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar head selection menu view: the preset heads and the user's custom avatar, each with a selected mark.
    /// </summary>
    public class AvatarHeadSelectionMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private GameObject[] headSelectedMarks = new GameObject[0];
        [SerializeField] private GameObject customAvatarSelectedMark = null;
        [SerializeField] private RawImage customAvatarIcon = null;
        [SerializeField] private Texture defaultMaleIcon = null;
        [SerializeField] private Texture defaultFemaleIcon = null;

        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarHeadSelection_Title");
        }

        /// <summary>
        /// A null snapshot falls back to the gender's default texture, which may itself be null.
        /// </summary>
        public void SetCustomAvatarIcon(Texture2D snapshot, bool isFemale)
        {
            if (customAvatarIcon == null)
                return;

            if (snapshot != null)
                customAvatarIcon.texture = snapshot;
            else
                customAvatarIcon.texture = isFemale ? defaultFemaleIcon : defaultMaleIcon;
        }

        /// <summary>
        /// Exactly one mark ends up active: the head at avatarIndex, or the custom one when the
        /// index is negative. With an index of 5 and 3 heads, none is active.
        /// </summary>
        public void SelectHead(int avatarIndex)
        {
            for (int i = 0; i < headSelectedMarks.Length; i++)
            {
                SetActive(headSelectedMarks[i], i == avatarIndex);
            }
            SetActive(customAvatarSelectedMark, avatarIndex < 0);
        }

        private void SetActive(GameObject obj, bool value)
        {
            // The active state is only written when it changes; a null mark is skipped.
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }
}
