using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar outfit selection menu view: one row of outfit buttons a gender, each with a selected mark.
    /// </summary>
    public class AvatarOutfitSelectionMenuView : MenuView
    {
        /// <summary>
        /// Male is 0 here, while AvatarCustomizationWindowController.Gender.Male is 1.
        /// </summary>
        public enum Gender
        {
            Male,
            Female,
        }

        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private GameObject maleOptionsRoot = null;
        [SerializeField] private GameObject femaleOptionsRoot = null;
        [SerializeField] private GameObject[] maleOutfitSelectedMarks = new GameObject[0];
        [SerializeField] private GameObject[] femaleOutfitSelectedMarks = new GameObject[0];

        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarOutfitSelection_Title");
        }

        /// <summary>
        /// Each Hide method also shows the other row, so exactly one row is visible after the call.
        /// </summary>
        public void HideMaleOptions()
        {
            SetActive(maleOptionsRoot, false);
            SetActive(femaleOptionsRoot, true);
        }

        public void HideFemaleOptions()
        {
            SetActive(femaleOptionsRoot, false);
            SetActive(maleOptionsRoot, true);
        }

        /// <summary>
        /// Only the marks of the given gender change; the other row keeps its marks. An index out
        /// of range clears them all.
        /// </summary>
        public void SelectOutfit(Gender gender, int outfitIndex)
        {
            GameObject[] marks = gender == Gender.Male ? maleOutfitSelectedMarks : femaleOutfitSelectedMarks;
            for (int i = 0; i < marks.Length; i++)
            {
                SetActive(marks[i], i == outfitIndex);
            }
        }

        private void SetActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }
}
