/*
 * Localizes a turn tutorial panel and shows one controller picture chosen from the dominant
 * controller's render model type. If either hand is detected, both the text and the picture are
 * replaced with hand-tracking versions. OnEnable sets the text, then the picture, then subscribes
 * to settings changes. Later language changes refresh only the text, so the picture reflects the
 * device as it was at enable time. Each Show method activates exactly one of the seven picture
 * objects and deactivates the other six.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.PDS;

public class TutorialTurnLeftRightController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI title;

    [SerializeField] private TextMeshProUGUI content;

    [SerializeField] private TextMeshProUGUI skip;

    /// <summary>
    /// Skip and next may be left unassigned because ChangeLanguage checks them for null, unlike
    /// title and content.
    /// </summary>
    [SerializeField] private TextMeshProUGUI next;

    /// <summary>
    /// All seven picture objects must be assigned, since every Show method writes each of them.
    /// </summary>
    [SerializeField] private GameObject viveControllerPicObj;
    [SerializeField] private GameObject focusControllerPicObj;
    [SerializeField] private GameObject joystickControllerPicObj;
    [SerializeField] private GameObject finchControllerPicObj;
    [SerializeField] private GameObject pacControllerPicObj;
    [SerializeField] private GameObject oculusQuestControllerPicObj;
    [SerializeField] private GameObject handTrackingControllerPicObj;

    private void OnEnable()
    {
        ChangeLanguage();
        ShowCorrespondingControllerPic();
        EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
    }
    private void OnDisable()
    {
        EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
    }

    private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
        if (theEvent.settingItemId == SettingsItemId.Language)
        {
            ChangeLanguage();
        }
    }

    private void ChangeLanguage()
    {
        // Title is written without a null check, so it must be assigned.
        title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Turn_Title");
        if (skip != null)
        { 
            skip.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_Btn_SkipTutorial");
        }
        if (next != null)
        {
            next.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_Btn_Next");
        }

        // The dominant hand decides which controller is asked for its model type: the right one
        // when it is dominant, otherwise the left one.
        var controllerType = VRSystem.instance.RightControllerManager.isDominantHand ? 
            VRSystem.instance.RightControllerManager.GetRenderModelType() :
            VRSystem.instance.LeftControllerManager.GetRenderModelType();

        // Only the Phone model gets its own content text; every other type shares the default
        // content.
        if (controllerType == VRControllerRenderModelType.Phone)
        {
            content.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Turn_Content_PAC");
        }
        else
        { 
            content.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Turn_Content");
        }

        // Runs after the controller branch, so detected hand tracking replaces whichever content
        // was set there; a Phone controller with a detected left hand ends on the hand-tracking
        // text.
        if (HandTrackingSystem.instance.RightHandManager.IsHandDetected || HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
        {
            content.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Tutorial_SurvivalGuide_PersonalOffice_Turn_Content_Handtracking");
        }
    }

    private void ShowCorrespondingControllerPic()
    {
        // Same dominant-hand choice as in ChangeLanguage, evaluated again here.
        switch (VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager.GetRenderModelType() : VRSystem.instance.LeftControllerManager.GetRenderModelType())
        {
            // Oculus, Horus and Index share the joystick picture.
            case VRControllerRenderModelType.Oculus:
            case VRControllerRenderModelType.Horus:
            case VRControllerRenderModelType.Index:
                ShowJoystickControllerPic();
                break;
            case VRControllerRenderModelType.Focus:
                ShowFocusControllerPic();
                break;
            case VRControllerRenderModelType.Vive:
                ShowViveControllerPic();
                break;
            case VRControllerRenderModelType.OculusQuest:
                ShowOculusQuestControllerPic();
                break;
            case VRControllerRenderModelType.FocusFinch:
                ShowFinchControllerPic();
                break;
            case VRControllerRenderModelType.Phone:
                ShowPacControllerPic();
                break;
            // Any type not listed falls back to the Vive picture, the same as Vive itself.
            default:
                ShowViveControllerPic();
                break;
        }

        // Checked after the switch so hand tracking overrides the controller picture chosen above.
        if (HandTrackingSystem.instance.RightHandManager.IsHandDetected || HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
        {
            ShowHandTrackingControllerPic();
        }
    }

    private void ShowViveControllerPic()
    {
        viveControllerPicObj.SetActive(true);
        focusControllerPicObj.SetActive(false);
        joystickControllerPicObj.SetActive(false);
        finchControllerPicObj.SetActive(false);
        pacControllerPicObj.SetActive(false);
        oculusQuestControllerPicObj.SetActive(false);
        handTrackingControllerPicObj.SetActive(false);
    }

    private void ShowFocusControllerPic()
    {
        viveControllerPicObj.SetActive(false);
        focusControllerPicObj.SetActive(true);
        joystickControllerPicObj.SetActive(false);
        finchControllerPicObj.SetActive(false);
        pacControllerPicObj.SetActive(false);
        oculusQuestControllerPicObj.SetActive(false);
        handTrackingControllerPicObj.SetActive(false);
    }

    private void ShowJoystickControllerPic()
    {
        viveControllerPicObj.SetActive(false);
        focusControllerPicObj.SetActive(false);
        joystickControllerPicObj.SetActive(true);
        finchControllerPicObj.SetActive(false);
        pacControllerPicObj.SetActive(false);
        oculusQuestControllerPicObj.SetActive(false);
        handTrackingControllerPicObj.SetActive(false);
    }

    private void ShowFinchControllerPic()
    {
        viveControllerPicObj.SetActive(false);
        focusControllerPicObj.SetActive(false);
        joystickControllerPicObj.SetActive(false);
        finchControllerPicObj.SetActive(true);
        pacControllerPicObj.SetActive(false);
        oculusQuestControllerPicObj.SetActive(false);
        handTrackingControllerPicObj.SetActive(false);
    }

    private void ShowPacControllerPic()
    {
        viveControllerPicObj.SetActive(false);
        focusControllerPicObj.SetActive(false);
        joystickControllerPicObj.SetActive(false);
        finchControllerPicObj.SetActive(false);
        pacControllerPicObj.SetActive(true);
        oculusQuestControllerPicObj.SetActive(false);
        handTrackingControllerPicObj.SetActive(false);
    }

    private void ShowOculusQuestControllerPic()
    {
        viveControllerPicObj.SetActive(false);
        focusControllerPicObj.SetActive(false);
        joystickControllerPicObj.SetActive(false);
        finchControllerPicObj.SetActive(false);
        pacControllerPicObj.SetActive(false);
        oculusQuestControllerPicObj.SetActive(true);
        handTrackingControllerPicObj.SetActive(false);
    }

    /// <summary>
    /// Called only when a hand is detected; it hides every controller picture.
    /// </summary>
    private void ShowHandTrackingControllerPic()
    {
        viveControllerPicObj.SetActive(false);
        focusControllerPicObj.SetActive(false);
        joystickControllerPicObj.SetActive(false);
        finchControllerPicObj.SetActive(false);
        pacControllerPicObj.SetActive(false);
        oculusQuestControllerPicObj.SetActive(false);
        handTrackingControllerPicObj.SetActive(true);
    }
}
