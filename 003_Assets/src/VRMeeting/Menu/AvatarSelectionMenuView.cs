using System.Collections.Generic;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Avatar selection menu view: avatar buttons and a palette of cloth color buttons built from a prefab.
    /// </summary>
    public class AvatarSelectionMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private Transform colorPaletteRoot = null;
        [SerializeField] private Button colorButtonPrefab = null;
        [SerializeField] private Vector2 colorButtonSpacing = new Vector2(0.05f, 0.05f);

        // Child of a color button shown when its color is the selected one.
        private const string SelectedMarkName = "Selected";

        private readonly List<KeyValuePair<Color, GameObject>> colorButtons = new List<KeyValuePair<Color, GameObject>>();

        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue("STRING_AvatarSelection_Title");
        }

        /// <summary>
        /// Old buttons are destroyed before the null checks, so a call with null colors empties the
        /// palette.
        /// </summary>
        public void CreateColorPaletteButtons(Color[] colors, int rowNum, int columnNum, UnityAction<Color> clickedCallback)
        {
            foreach (KeyValuePair<Color, GameObject> button in colorButtons)
            {
                if (button.Value != null)
                    Destroy(button.Value);
            }
            colorButtons.Clear();

            if (colorButtonPrefab == null || colorPaletteRoot == null || colors == null)
                return;

            // Colors beyond rows times columns are dropped: 10 colors in a 2x4 grid give 8
            // buttons. A zero column count gives no buttons, so the division below never sees
            // zero.
            int count = Mathf.Min(colors.Length, rowNum * columnNum);
            for (int i = 0; i < count; i++)
            {
                // A copy per iteration, so each click listener keeps its own button's color.
                Color color = colors[i];
                Button button = Instantiate(colorButtonPrefab, colorPaletteRoot);
                // The grid fills row by row, downward from the root. With 4 columns and the
                // default spacing, i = 5 sits at (0.05, -0.05).
                button.transform.localPosition = new Vector3((i % columnNum) * colorButtonSpacing.x, -(i / columnNum) * colorButtonSpacing.y, 0f);

                Image image = button.GetComponent<Image>();
                if (image != null)
                    image.color = color;

                button.onClick.AddListener(() =>
                {
                    // The marks are updated before the callback, so it sees the palette already
                    // showing the new choice.
                    UpdateColorPaletteState(color);
                    clickedCallback?.Invoke(color);
                });

                colorButtons.Add(new KeyValuePair<Color, GameObject>(color, button.gameObject));
            }
        }

        /// <summary>
        /// Buttons with an equal color all show their mark. Buttons without a "Selected" child, or
        /// already destroyed, are skipped.
        /// </summary>
        public void UpdateColorPaletteState(Color selectedColor)
        {
            foreach (KeyValuePair<Color, GameObject> button in colorButtons)
            {
                if (button.Value == null)
                    continue;

                Transform mark = button.Value.transform.Find(SelectedMarkName);
                if (mark != null)
                    mark.gameObject.SetActive(button.Key == selectedColor);
            }
        }
    }
}
