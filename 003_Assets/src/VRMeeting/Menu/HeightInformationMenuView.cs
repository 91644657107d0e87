using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the height information menu: the two digits with their unit labels and arrow buttons, and the back button.
    /// </summary>
    public class HeightInformationMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI digit1Text = null;
        [SerializeField] private TextMeshProUGUI digit2Text = null;
        [SerializeField] private TextMeshProUGUI digit1UnitText = null;
        [SerializeField] private TextMeshProUGUI digit2UnitText = null;
        [SerializeField] private GameObject digit1UpButton = null;
        [SerializeField] private GameObject digit1DownButton = null;
        [SerializeField] private GameObject digit2UpButton = null;
        [SerializeField] private GameObject digit2DownButton = null;
        /// <summary>
        /// The two marks of the unit toggle. Exactly one is shown after SetToMetricUnit or
        /// SetToImperialUnit.
        /// </summary>
        [SerializeField] private GameObject metricUnitSelected = null;
        [SerializeField] private GameObject imperialUnitSelected = null;
        [SerializeField] private GameObject backButton = null;
        /// <summary>
        /// Texts and keys are paired by index. Entries beyond the shorter array are ignored.
        /// </summary>
        [SerializeField] private TextMeshProUGUI[] labelTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] labelTextKeys = new string[0];

        /// <summary>
        /// Only changes how digit 2 is formatted. Set the unit before calling SetDigit2, or the
        /// digit keeps the old format.
        /// </summary>
        private bool isMetric = true;

        public void SetToMetricUnit()
        {
            isMetric = true;
            SetActive(metricUnitSelected, true);
            SetActive(imperialUnitSelected, false);
            // The unit labels are literal and are not localized.
            SetText(digit1UnitText, "m");
            SetText(digit2UnitText, "cm");
        }

        public void SetToImperialUnit()
        {
            isMetric = false;
            SetActive(metricUnitSelected, false);
            SetActive(imperialUnitSelected, true);
            SetText(digit1UnitText, "ft");
            SetText(digit2UnitText, "in");
        }

        public void SetDigit1(int value)
        {
            // Digit 1 has no padding: 1 m, 5 ft.
            SetText(digit1Text, value.ToString());
        }

        public void SetDigit2(int value)
        {
            // centimeters are shown with two figures (1 m 05 cm)
            SetText(digit2Text, isMetric ? value.ToString("00") : value.ToString());
        }

        public void SetDigit1UpActive(bool active)
        {
            SetActive(digit1UpButton, active);
        }

        public void SetDigit1DownActive(bool active)
        {
            SetActive(digit1DownButton, active);
        }

        public void SetDigit2UpActive(bool active)
        {
            SetActive(digit2UpButton, active);
        }

        public void SetDigit2DownActive(bool active)
        {
            SetActive(digit2DownButton, active);
        }

        public void SetBackButtonActive(bool active)
        {
            SetActive(backButton, active);
        }

        /// <summary>
        /// Call again after a language change. Labels with a null text or an empty key keep their
        /// previous text.
        /// </summary>
        public void ChangeLanguage()
        {
            int count = Mathf.Min(labelTexts.Length, labelTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                if (labelTexts[i] != null && !string.IsNullOrEmpty(labelTextKeys[i]))
                {
                    labelTexts[i].text = LanguageManager.Instance.GetTextValue(labelTextKeys[i]);
                }
            }
        }

        /// <summary>
        /// Null targets are ignored, so a prefab may leave out any element of this view.
        /// </summary>
        private static void SetText(TextMeshProUGUI target, string text)
        {
            if (target != null)
            {
                target.text = text;
            }
        }

        private static void SetActive(GameObject target, bool active)
        {
            if (target != null)
            {
                target.SetActive(active);
            }
        }
    }
}
