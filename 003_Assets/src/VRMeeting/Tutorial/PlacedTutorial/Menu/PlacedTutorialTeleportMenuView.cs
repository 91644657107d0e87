/*
 * Drives the teleport instruction board: it fills a localized title and content and shows one
 * controller picture out of six. Each Show method sets all six picture objects explicitly, so the
 * methods can be called in any order and the last call wins. All references come from serialized
 * fields that default to null, so any one left unassigned makes these methods throw on their first
 * use.
 */
#define UseVRToolKit
using SmartLocalization;
using TMPro;
using UnityEngine;
using static ViveSR.anipal.Eye.SRanipal_Eye;
using VRMeeting;
using VRMeeting.Menu;
using CommonComponent;
namespace VRMeeting.Tutorial.PlacedTutorial.Menu
{
    public class PlacedTutorialTeleportMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI title = null;
        [SerializeField]
        private TextMeshProUGUI content = null;
        [SerializeField]
        private GameObject viveControllerPicObj = null;
        [SerializeField]
        private GameObject focusControllerPicObj = null;
        [SerializeField]
        private GameObject joystickControllerPicObj = null;
        [SerializeField]
        private GameObject finchControllerPicObj = null;
        [SerializeField]
        private GameObject pacControllerPicObj = null;
        [SerializeField]
        private GameObject oculusQuestControllerPicObj = null;

        /// <summary>
        /// Looks up both keys again on every call, so it must be called again after a language
        /// switch for the board to show the new text.
        /// </summary>
        public void ChangeLanguage()
        {
            title.text = LanguageManager.Instance.GetTextValue("STRING_Tutorial_PlacedBoard_Teleport_Title");
            content.text = LanguageManager.Instance.GetTextValue("STRING_Tutorial_PlacedBoard_Teleport_Content");
        }

        /// <summary>
        /// Enables the Vive picture and disables the other five; a new picture object would need to
        /// be added to every Show method to keep only one visible.
        /// </summary>
        public void ShowViveControllerPic()
        {
            viveControllerPicObj.SetActive(true);
            focusControllerPicObj.SetActive(false);
            joystickControllerPicObj.SetActive(false);
            finchControllerPicObj.SetActive(false);
            pacControllerPicObj.SetActive(false);
            oculusQuestControllerPicObj.SetActive(false);
        }

        /// <summary>
        /// Same exclusive pattern as ShowViveControllerPic, with only the Focus picture enabled.
        /// </summary>
        public void ShowFocusControllerPic()
        {
            viveControllerPicObj.SetActive(false);
            focusControllerPicObj.SetActive(true);
            joystickControllerPicObj.SetActive(false);
            finchControllerPicObj.SetActive(false);
            pacControllerPicObj.SetActive(false);
            oculusQuestControllerPicObj.SetActive(false);
        }

        /// <summary>
        /// Same exclusive pattern, with only the joystick picture enabled.
        /// </summary>
        public void ShowJoystickControllerPic()
        {
            viveControllerPicObj.SetActive(false);
            focusControllerPicObj.SetActive(false);
            joystickControllerPicObj.SetActive(true);
            finchControllerPicObj.SetActive(false);
            pacControllerPicObj.SetActive(false);
            oculusQuestControllerPicObj.SetActive(false);
        }

        /// <summary>
        /// Same exclusive pattern, with only the Finch picture enabled.
        /// </summary>
        public void ShowFinchControllerPic()
        {
            viveControllerPicObj.SetActive(false);
            focusControllerPicObj.SetActive(false);
            joystickControllerPicObj.SetActive(false);
            finchControllerPicObj.SetActive(true);
            pacControllerPicObj.SetActive(false);
            oculusQuestControllerPicObj.SetActive(false);
        }

        /// <summary>
        /// Same exclusive pattern, with only the Pac picture enabled.
        /// </summary>
        public void ShowPacControllerPic()
        {
            viveControllerPicObj.SetActive(false);
            focusControllerPicObj.SetActive(false);
            joystickControllerPicObj.SetActive(false);
            finchControllerPicObj.SetActive(false);
            pacControllerPicObj.SetActive(true);
            oculusQuestControllerPicObj.SetActive(false);
        }

        /// <summary>
        /// Same exclusive pattern, with only the Oculus Quest picture enabled.
        /// </summary>
        public void ShowOculusQuestControllerPic()
        {
            viveControllerPicObj.SetActive(false);
            focusControllerPicObj.SetActive(false);
            joystickControllerPicObj.SetActive(false);
            finchControllerPicObj.SetActive(false);
            pacControllerPicObj.SetActive(false);
            oculusQuestControllerPicObj.SetActive(true);
        }
    }
}
