using System;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar color selection menu view: one group of outfit color items an outfit type, the shirt colors and the shirt patterns.
    /// </summary>
    public class AvatarColorSelectionMenuView : MenuView
    {
        /// <summary>
        /// One entry per outfit color item. The id pair is passed on when the item is clicked.
        /// </summary>
        [Serializable]
        public class OutfitColorItem
        {
            public string upperBodyId = "";
            public string lowerBodyId = "";
            public GameObject selectedMark = null;
        }

        [Serializable]
        public class OutfitGroup
        {
            public GameObject root = null;
            public OutfitColorItem[] items = new OutfitColorItem[0];
        }

        [Serializable]
        public class ShirtColorItem
        {
            public Color color = Color.white;
            public GameObject selectedMark = null;
        }

        [Serializable]
        public class ShirtPatternItem
        {
            public string patternKey = "";
            public GameObject selectedMark = null;
        }

        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private OutfitGroup[] outfitGroups = new OutfitGroup[0];
        [SerializeField] private ShirtColorItem[] shirtColorItems = new ShirtColorItem[0];
        [SerializeField] private ShirtPatternItem[] shirtPatternItems = new ShirtPatternItem[0];

        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarColorSelection_Title");
        }

        public void ShowOutfitGroup(int groupIndex)
        {
            // An out-of-range index hides every group.
            for (int i = 0; i < outfitGroups.Length; i++)
            {
                SetActive(outfitGroups[i].root, i == groupIndex);
            }
        }

        public bool TryGetOutfitItem(int groupIndex, int itemIndex, out string upperBodyId, out string lowerBodyId)
        {
            upperBodyId = null;
            lowerBodyId = null;
            // On false both ids are null.
            if (groupIndex < 0 || groupIndex >= outfitGroups.Length)
                return false;

            OutfitColorItem[] items = outfitGroups[groupIndex].items;
            if (itemIndex < 0 || itemIndex >= items.Length)
                return false;

            upperBodyId = items[itemIndex].upperBodyId;
            lowerBodyId = items[itemIndex].lowerBodyId;
            return true;
        }

        public void SelectOutfitByLowerBodyId(int groupIndex, string lowerBodyId)
        {
            if (groupIndex < 0 || groupIndex >= outfitGroups.Length)
                return;

            foreach (OutfitColorItem item in outfitGroups[groupIndex].items)
            {
                // A null or empty id clears every mark in the group, even on items whose own id is
                // empty.
                SetActive(item.selectedMark, !string.IsNullOrEmpty(lowerBodyId) && item.lowerBodyId == lowerBodyId);
            }
        }

        public bool TryGetShirtColor(int itemIndex, out Color color)
        {
            color = Color.white;
            if (itemIndex < 0 || itemIndex >= shirtColorItems.Length)
                return false;

            color = shirtColorItems[itemIndex].color;
            return true;
        }

        public bool TryGetShirtPattern(int itemIndex, out string patternKey)
        {
            patternKey = null;
            if (itemIndex < 0 || itemIndex >= shirtPatternItems.Length)
                return false;

            patternKey = shirtPatternItems[itemIndex].patternKey;
            return true;
        }

        // htmlColor: "RRGGBB", with or without '#'.
        public void SelectShirtColor(string htmlColor)
        {
            Color selected = Color.white;
            // TryParseHtmlString needs the leading '#', so "FF0000" becomes "#FF0000". If parsing
            // fails, no color is marked.
            bool hasColor = !string.IsNullOrEmpty(htmlColor) &&
                ColorUtility.TryParseHtmlString(htmlColor.StartsWith("#") ? htmlColor : "#" + htmlColor, out selected);

            foreach (ShirtColorItem item in shirtColorItems)
            {
                // Colors are compared as RRGGBB strings, so alpha is ignored. Colors that round to
                // the same 8 bits per channel count as equal.
                bool isSelected = hasColor && ColorUtility.ToHtmlStringRGB(item.color) == ColorUtility.ToHtmlStringRGB(selected);
                SetActive(item.selectedMark, isSelected);
            }
            // Color and pattern marks are exclusive: selecting a color clears every pattern mark,
            // and SelectShirtPattern does the reverse.
            foreach (ShirtPatternItem item in shirtPatternItems)
            {
                SetActive(item.selectedMark, false);
            }
        }

        public void SelectShirtPattern(string patternKey)
        {
            foreach (ShirtPatternItem item in shirtPatternItems)
            {
                // The key must match exactly, case included. An unknown key leaves no pattern
                // marked.
                SetActive(item.selectedMark, item.patternKey == patternKey);
            }
            foreach (ShirtColorItem item in shirtColorItems)
            {
                SetActive(item.selectedMark, false);
            }
        }

        private void SetActive(GameObject obj, bool value)
        {
            // Unset references are ignored, and SetActive is called only when the state actually
            // changes.
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }
}
