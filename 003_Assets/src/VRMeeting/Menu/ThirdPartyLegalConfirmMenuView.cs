/*
 * Drives a legal-agreement confirmation panel that has three link buttons, agree and disagree
 * checkboxes, and localized title and button labels. Each checkbox is drawn with a pair of checked
 * and unchecked GameObjects, and only one of each pair is active at a time.
 * EnableMenuViewInteraction turns all buttons and the panel collider on or off together, while the
 * checkbox setters only change the visuals, not the buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using CommonComponent;
using SmartLocalization;

namespace VRMeeting.Menu
{
    public class ThirdPartyLegalConfirmMenuView : MenuView
    {
        [SerializeField]
        GameObject Menu = null;

        [SerializeField]
        GameObject MenuCollider = null;

        //Button in top
        [SerializeField]
        CustomVRButton PrivacyPolicyBtn = null;

        [SerializeField]
        CustomVRButton EULABtn = null;

        [SerializeField]
        CustomVRButton BRARIBEXPrivacyPolicyBtn = null;

        [SerializeField]
        CustomVRButton IAgreeCheckBox = null;

        [SerializeField]
        GameObject IAgreeCheckboxChecked = null;

        [SerializeField]
        GameObject IAgreeCheckboxUnchecked = null;

        [SerializeField]
        CustomVRButton IDisagreeCheckBox = null;

        [SerializeField]
        GameObject IDisagreeCheckboxChecked = null;

        [SerializeField]
        GameObject IDisagreeCheckboxUnchecked = null;

        [SerializeField]
        TextMeshPro legalAgreementTitleText = null;
        [SerializeField]
        TextMeshPro agreeButtonText = null;
        [SerializeField]
        TextMeshPro disagreeButtonText = null;

        /// <summary>
        /// Toggles only the visuals; the null-conditional calls skip any visual that is not
        /// assigned.
        /// </summary>
        public void SetIAgreeCheckbox(bool check)
        {
            IAgreeCheckboxChecked?.SetActive(check);
            IAgreeCheckboxUnchecked?.SetActive(!check);
        }

        public void SetIDisagreeCheckbox(bool check)
        {
            IDisagreeCheckboxChecked?.SetActive(check);
            IDisagreeCheckboxUnchecked?.SetActive(!check);
        }

        public void SetMenuActive (bool active)
        {
            Menu.SetActive(active);
        }

        /// <summary>
        /// Enabling also activates the panel, but disabling does not hide it. The panel stays
        /// visible and only its buttons and collider are turned off.
        /// </summary>
        public void EnableMenuViewInteraction (bool enable)
        {   
            if ( enable){
                SetMenuActive(true);
            }
            
            PrivacyPolicyBtn?.SetEnableBtn(enable);
            EULABtn?.SetEnableBtn(enable);
            BRARIBEXPrivacyPolicyBtn?.SetEnableBtn(enable);
            IAgreeCheckBox?.SetEnableBtn(enable);
            IDisagreeCheckBox?.SetEnableBtn(enable);

            MenuCollider?.SetActive(enable);
        }

        /// <summary>
        /// The title is wrapped in TextMeshPro &lt;u&gt; tags so it renders underlined; the three
        /// keys are fixed, not configurable.
        /// </summary>
        public void OnLanguageChange()
        {
            legalAgreementTitleText.text = "<u>"+ LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Title_LegalAgreement") + "</u>";
            agreeButtonText.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Agree");
            disagreeButtonText.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Disagree");
        }
    }
}
