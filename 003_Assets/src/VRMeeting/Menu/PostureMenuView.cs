using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The menu that asks whether the user stands or sits: two buttons over a background;
    /// the chosen one stays lit while the menu closes
    /// </summary>
    public class PostureMenuView : MenuView
    {
        /// <summary>
        /// Multiplying by this halves red, green and blue and keeps alpha, e.g. white (1,1,1,1)
        /// becomes (0.5,0.5,0.5,1). Dimming twice compounds to 0.25.
        /// </summary>
        private static readonly Color DimColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        [SerializeField] private Image backgroundImage;
        [SerializeField] private Button standButton;
        [SerializeField] private Button sitButton;
        [SerializeField] private TextMeshProUGUI standText;
        [SerializeField] private TextMeshProUGUI sitText;

        public void ChangeLanguage()
        {
            if (standText != null)
            {
                standText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PoseSelection_Standing");
            }
            if (sitText != null)
            {
                sitText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PoseSelection_Sitting");
            }
        }

        public void DimBackground()
        {
            Dim(backgroundImage);
        }

        public void DimStandButton()
        {
            Dim(standButton != null ? standButton.image : null);
        }

        public void DimSitButton()
        {
            Dim(sitButton != null ? sitButton.image : null);
        }

        /// <summary>
        /// After a choice neither button can be pressed again. Unassigned buttons are skipped.
        /// </summary>
        public void DisableButtons()
        {
            if (standButton != null)
            {
                standButton.interactable = false;
            }
            if (sitButton != null)
            {
                sitButton.interactable = false;
            }
        }

        /// <summary>
        /// A null graphic, from an unassigned image or button, is ignored.
        /// </summary>
        private static void Dim(Graphic graphic)
        {
            if (graphic != null)
            {
                graphic.color = graphic.color * DimColor;
            }
        }
    }
}
