/*
 * Fills a quick start guide board with localized text, picks the controller image and text group
 * for the local user's headset, and places the board when it is enabled. OnEnable runs the three
 * setup steps in turn: it sets every label from the localization table, then sets the board
 * texture and the device text group, then places the board. The two device steps both call
 * DetectDevice, which copies the headset and tracking method into two fields unless
 * overrideDeviceDetection pins the inspector values. Placement reads the shared Table.TableDevice
 * state and VRSystem transforms, and it puts the board either at a table spot or in front of the
 * player. The final position is then passed to cameraRigTracker when one is assigned.
 */
using UnityEngine;
using TMPro;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Users;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Every serialized text, group, renderer and texture reference must be assigned, because the
    /// setup methods dereference them with no null checks and an empty slot stops the rest of that
    /// method.
    /// </summary>
    public class QuickStartGuideMenuView : MenuView
    {
        #region Inspector
        /// <summary>
        /// When true, DetectDevice leaves vrHeadSetDevice and userDeviceTrackingMethod as set in
        /// the inspector. When false, both are overwritten from the local user's data on each
        /// detection.
        /// </summary>
        [SerializeField]
        private bool overrideDeviceDetection = false;
        /// <summary>
        /// Selects the texture and the text group. Focus and Hubble share one branch, Horus has its
        /// own, and any other value falls through to the Vive case.
        /// </summary>
        [SerializeField]
        private VRHeadSetDevice vrHeadSetDevice = default;
        /// <summary>
        /// Only _6DoFControllerTracking is tested, and only for Focus or Hubble; any other method
        /// on those headsets selects the 3DoF image and the focus text group.
        /// </summary>
        [SerializeField]
        private UserDeviceTrackingMethod userDeviceTrackingMethod = default;

        /// <summary>
        /// Optional: OnEnable passes the board's final world position to it only when the reference
        /// is set.
        /// </summary>
        [SerializeField]
        private CameraRigTracker cameraRigTracker = default;

        /// <summary>
        /// Renderer whose material has its _MainTex replaced by one of the four controller textures
        /// below, chosen by the same branching as the text groups.
        /// </summary>
        [SerializeField]
        private Renderer boardRenderer = default;
        [SerializeField]
        private Texture controllerCosmosTexture = default;
        [SerializeField]
        private Texture controllerFocus3DofTexture = default;
        [SerializeField]
        private Texture controllerFocus6DofTexture = default;
        [SerializeField]
        private Texture controllerViveTexture = default;

        /// <summary>
        /// SetDeviceRelatedText leaves exactly one of these four groups active and turns the other
        /// three off.
        /// </summary>
        [SerializeField]
        private GameObject viveTextGroup = default;
        [SerializeField]
        private GameObject cosmosTextGroup = default;
        [SerializeField]
        private GameObject focusTextGroup = default;
        [SerializeField]
        private GameObject focusPlusTextGroup = default;

        //Text Items
        [SerializeField]
        private TextMeshPro muteTitle = default;
        [SerializeField]
        private TextMeshPro settingsTitle = default;
        [SerializeField]
        private TextMeshPro leaveMeetingTitle = default;
        [SerializeField]
        private TextMeshPro muteContent = default;
        [SerializeField]
        private TextMeshPro settingsContent = default;
        [SerializeField]
        private TextMeshPro leaveMeetingContent = default;

        [SerializeField]
        private TextMeshPro cloudFileTitle = default;
        [SerializeField]
        private TextMeshPro speechToTextTitle = default;
        [SerializeField]
        private TextMeshPro mirrorBigScreenTitle = default;
        [SerializeField]
        private TextMeshPro cameraTitle = default;
        [SerializeField]
        private TextMeshPro laserPointerTitle = default;
        [SerializeField]
        private TextMeshPro drawTitle = default;
        [SerializeField]
        private TextMeshPro tableTitle = default;
        [SerializeField]
        private TextMeshPro teamNoteTitle = default;
        [SerializeField]
        private TextMeshPro cloudFileContent = default;
        [SerializeField]
        private TextMeshPro speechToTextContent = default;
        [SerializeField]
        private TextMeshPro mirrorBigScreenContent = default;
        [SerializeField]
        private TextMeshPro cameraContent = default;
        [SerializeField]
        private TextMeshPro laserPointerContent = default;
        [SerializeField]
        private TextMeshPro drawContent = default;
        [SerializeField]
        private TextMeshPro tableContent = default;
        [SerializeField]
        private TextMeshPro teamNoteContent = default;

        [SerializeField]
        private TextMeshPro virtualPadTitle = default;
        [SerializeField]
        private TextMeshPro controllerTitle = default;
        [SerializeField]
        private TextMeshPro virtualPadContent = default;
        [SerializeField]
        private TextMeshPro controllerContent = default;
        [SerializeField]
        private TextMeshPro buttonsTitle = default;
        [SerializeField]
        private TextMeshPro controlBarTitle = default;
        [SerializeField]
        private TextMeshPro panelTitle = default;
        [SerializeField]
        private TextMeshPro buttonsContent = default;
        [SerializeField]
        private TextMeshPro controlBarContent = default;
        [SerializeField]
        private TextMeshPro panelContent = default;


        /// <summary>
        /// The focus group uses the bumper keys where the focus plus, Vive and Cosmos groups use
        /// trigger keys. Its trackpad and app button labels share keys with the focus plus and Vive
        /// groups.
        /// </summary>
        [SerializeField]
        private TextMeshPro focusTouchPadTitle = default;

        [SerializeField]
        private TextMeshPro focusAppButtonTitle = default;

        [SerializeField]
        private TextMeshPro focusBumperTitle = default;

        [SerializeField]
        private TextMeshPro focusTouchPadContent = default;

        [SerializeField]
        private TextMeshPro focusAppButtonContent = default;

        [SerializeField]
        private TextMeshPro focusBumperContent = default;

        [SerializeField]
        private TextMeshPro focusPlusTouchPadTitle = default;

        [SerializeField]
        private TextMeshPro focusPlusAppButtonTitle = default;

        [SerializeField]
        private TextMeshPro focusPlusTriggerTitle = default;

        [SerializeField]
        private TextMeshPro focusPlusTouchPadContent = default;

        [SerializeField]
        private TextMeshPro focusPlusAppButtonContent = default;

        [SerializeField]
        private TextMeshPro focusPlusTriggerContent = default;

        [SerializeField]
        private TextMeshPro viveTouchPadTitle = default;

        [SerializeField]
        private TextMeshPro viveAppButtonTitle = default;

        [SerializeField]
        private TextMeshPro viveTriggerTitle = default;

        [SerializeField]
        private TextMeshPro viveTouchPadContent = default;

        [SerializeField]
        private TextMeshPro viveAppButtonContent = default;

        [SerializeField]
        private TextMeshPro viveTriggerContent = default;

        [SerializeField]
        private TextMeshPro cosmosJoystickTitle = default;

        [SerializeField]
        private TextMeshPro cosmosTriggerTitle = default;

        [SerializeField]
        private TextMeshPro cosmosAXButtonTitle = default;

        [SerializeField]
        private TextMeshPro cosmosJoystickContent = default;

        [SerializeField]
        private TextMeshPro cosmosTriggerContent = default;

        [SerializeField]
        private TextMeshPro cosmosAXButtonContent = default;
        #endregion

        /// <summary>
        /// Distance passed to MenuUtil.MoveInFrontOfPlayer when the board is not placed at a table.
        /// </summary>
        [SerializeField]
        private float menuDistance = 0.999f;
        /// <summary>
        /// Scale used only in the table branch; the other branch resets the scale to one, so this
        /// value does not carry over into free placement.
        /// </summary>
        [SerializeField]
        private Vector3 localScaleOnTable = new Vector3(0.5f,0.5f,0.5f);
        /// <summary>
        /// Added straight to the computed world position, not in local space; with the default the
        /// board sits 0.111 units above the table spot.
        /// </summary>
        [SerializeField]
        private Vector3 localOffsetOnTable = new Vector3(0f, 0.111f, 0f);

        /// <summary>
        /// All three setup calls run on every enable, so a language or device change made while the
        /// board was hidden shows the next time it opens.
        /// </summary>
        private void OnEnable()
        {
            ChangeLanguage();
            SetBoardControllerTexture();
            SetDeviceRelatedText();

            // Because && binds tighter than ||, this holds either when there is a teleported seat
            // and the table size is Small, Medium or Large, or when there is a current table and
            // the user is in its near area.
            if ((Table.TableDevice.CurrentTeleportedEnterSeat != null)
                && (Table.TableDevice.CurrentTableData.tableSize == Table.TableSize.Small
                || Table.TableDevice.CurrentTableData.tableSize == Table.TableSize.Medium
                || Table.TableDevice.CurrentTableData.tableSize == Table.TableSize.Large) 
                || (Table.TableDevice.CurrentTable != null)
                && Table.TableDevice.CurrentTable.IsUserAtNearArea)
            {
                // The scale is set before the position, so the offset below is not affected by it.
                transform.localScale = localScaleOnTable;

                // The head gives the facing direction and horizontal position, and the camera rig
                // supplies the floor height used below.
                var hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                var cameraRigTransform = VRSystem.instance.CameraRigRoot.transform;

                // Flattening and renormalising keeps the genie distance horizontal whatever the
                // head pitch; looking straight up or down gives a zero vector, so no forward step
                // is added.
                var forward = hmdTransform.forward;
                forward.y = 0;
                forward.Normalize();
                
                // When the seat is null, the condition above can only have passed through its
                // second clause, so CurrentTable is not null here. Example: head at (1, 1.6, 2),
                // rig at height 0, flat forward (0, 0, 1), GenieDistance 0.5 and GenieHeight 0.8
                // give (1, 0.8, 2.5).
                var targetPosition = (Table.TableDevice.CurrentTeleportedEnterSeat == null) 
                    ? hmdTransform.position - new Vector3(0, hmdTransform.position.y, 0) + new Vector3(0, cameraRigTransform.position.y, 0) + forward * Table.TableDevice.CurrentTable.GenieDistance + new Vector3(0, Table.TableDevice.CurrentTable.GenieHeight, 0)
                    : Table.TableDevice.CurrentTeleportedEnterSeat.GeniePosition;

                // The direction from the head to the spot, flattened, so the board stays upright
                // and faces along the line of sight instead of tilting toward the eyes.
                var relativeDirection = targetPosition - hmdTransform.position;
                relativeDirection.y = 0;
                relativeDirection.Normalize();

                // Continuing the example, the default offset moves the board to (1, 0.911, 2.5).
                // The rotation uses the spot before the offset, and since the offset is vertical
                // only, the flattened direction is the same.
                transform.position = targetPosition + localOffsetOnTable;
                transform.rotation = Quaternion.LookRotation(relativeDirection, Vector3.up);
            }
            else
            {
                // The scale is reset here because an earlier table placement may have left the
                // smaller table scale on the object.
                transform.localScale = Vector3.one;
                MenuUtil.MoveInFrontOfPlayer(transform, menuDistance);
            }
            // Unity's object truth test also treats a destroyed tracker as absent.
            if(cameraRigTracker)
            {
                cameraRigTracker.SetWorldPosition(transform.position);
            }
        }
        /// <summary>
        /// Public so the labels can be refreshed again after a language switch while the board is
        /// shown. Each label is assigned independently from its key through LanguageManager.
        /// </summary>
        public void ChangeLanguage()
        {
            //Text
            muteTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_MuteTitle");
            muteContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_MuteIntro");
            settingsTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_SettingsTitle");
            settingsContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_SettingsIntro");
            leaveMeetingTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_LeaveMeetingTitle");
            leaveMeetingContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_LeaveMeetingIntro");

            cloudFileTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CloudFilesTitle");
            cloudFileContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CloudFilesIntro");
            speechToTextTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_SpeechToTextTitle");
            speechToTextContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_SpeechToTextIntro");
            mirrorBigScreenTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_MirrorBigScreenTitle");
            mirrorBigScreenContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_MirrorBigScreenIntro");
            cameraTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CameraTitle");
            cameraContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CameraIntro");
            laserPointerTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_LaserPointerTitle");
            laserPointerContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_LaserPointerIntro");
            drawTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_DrawTitle");
            drawContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_DrawIntro");
            tableTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TableTitle");
            tableContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TableIntro");
            teamNoteTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TeamNoteTitle");
            teamNoteContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TeamNoteIntro");

            virtualPadTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_VirtualPadTitle");
            virtualPadContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_VirtualPadIntro");
            controllerTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ControllerTitle");
            controllerContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ControllerIntro");
            buttonsTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ButtonTitle");
            buttonsContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ButtonIntro");
            controlBarTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ControlBarTitle");
            controlBarContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ControlBarIntro");
            panelTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_PanelTitle");
            panelContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_PanelIntro");

            // The focus, focus plus and Vive groups reuse the same trackpad and app button keys,
            // so changing one of these strings changes it in all three groups.
            focusTouchPadTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveTrackpadTitle");
            focusTouchPadContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveTrackpadIntro");
            focusAppButtonTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveAppBtnTitle");
            focusAppButtonContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveAppBtnIntro");
            // Only the focus group reads the bumper keys; the other groups read the trigger keys
            // at this point.
            focusBumperTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_BumperTitle");
            focusBumperContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_BumperIntro");

            focusPlusTouchPadTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveTrackpadTitle");
            focusPlusTouchPadContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveTrackpadIntro");
            focusPlusAppButtonTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveAppBtnTitle");
            focusPlusAppButtonContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveAppBtnIntro");
            focusPlusTriggerTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TriggerTitle");
            focusPlusTriggerContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TriggerIntro");

            viveTouchPadTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveTrackpadTitle");
            viveTouchPadContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveTrackpadIntro");
            viveAppButtonTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveAppBtnTitle");
            viveAppButtonContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_ViveAppBtnIntro");
            viveTriggerTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TriggerTitle");
            viveTriggerContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TriggerIntro");

            cosmosJoystickTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CosmosJoystickTitle");
            cosmosJoystickContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CosmosJoystickIntro");
            cosmosTriggerTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TriggerTitle");
            cosmosTriggerContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_TriggerIntro");
            cosmosAXButtonTitle.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CosmosAXBtnTitle");
            cosmosAXButtonContent.text = LanguageManager.Instance.GetTextValue("STRING_QuickStartGuide_CosmosAXBtnIntro");
        }

        /// <summary>
        /// DetectDevice runs first so the branch uses the current user's device, unless the
        /// override is set.
        /// </summary>
        public void SetDeviceRelatedText()
        {
            DetectDevice();

            switch (vrHeadSetDevice)
            {
                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.Hubble:
                    // Focus and Hubble with 6DoF controller tracking show the focus plus group;
                    // with any other tracking method they show the plain focus group.
                    if (userDeviceTrackingMethod == UserDeviceTrackingMethod._6DoFControllerTracking)
                    {
                        viveTextGroup.SetActive(false);
                        cosmosTextGroup.SetActive(false);
                        focusTextGroup.SetActive(false);
                        focusPlusTextGroup.SetActive(true);
                    }
                    else
                    {
                        viveTextGroup.SetActive(false);
                        cosmosTextGroup.SetActive(false);
                        focusTextGroup.SetActive(true);
                        focusPlusTextGroup.SetActive(false);
                    }
                    // Each case returns straight away, so no later case can change the groups it
                    // just set.
                    return;
                case VRHeadSetDevice.Horus:
                    viveTextGroup.SetActive(false);
                    cosmosTextGroup.SetActive(true);
                    focusTextGroup.SetActive(false);
                    focusPlusTextGroup.SetActive(false);
                    return;
                // Any headset value other than Focus, Hubble or Horus shows the Vive group.
                default:
                    viveTextGroup.SetActive(true);
                    cosmosTextGroup.SetActive(false);
                    focusTextGroup.SetActive(false);
                    focusPlusTextGroup.SetActive(false);
                    return;
            }
        }

        /// <summary>
        /// Must branch the same way as SetDeviceRelatedText so the image and the visible text group
        /// describe the same controller.
        /// </summary>
        public void SetBoardControllerTexture()
        {
            DetectDevice();

            switch (vrHeadSetDevice)
            {
                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.Hubble:
                    if (userDeviceTrackingMethod == UserDeviceTrackingMethod._6DoFControllerTracking)
                    {
                        // Renderer.material gives this renderer its own material instance on first
                        // access, so the texture swap does not touch the shared material asset.
                        boardRenderer.material.SetTexture("_MainTex", controllerFocus6DofTexture);
                    }
                    else
                    {
                        boardRenderer.material.SetTexture("_MainTex", controllerFocus3DofTexture);
                    }
                    return;
                case VRHeadSetDevice.Horus:
                    boardRenderer.material.SetTexture("_MainTex", controllerCosmosTexture);
                    return;
                default:
                    boardRenderer.material.SetTexture("_MainTex", controllerViveTexture);
                    return;
            }
        }

        /// <summary>
        /// Both device setup methods call this, so it runs twice per enable and reads the same
        /// source each time.
        /// </summary>
        private void DetectDevice()
        {
            if (!overrideDeviceDetection)
            {
                // Reads the local user's entry from the shared meeting data, so that data must be
                // loaded before the board is enabled unless the override is on.
                var me = VRMeetingDataManager.instance.UsersData.Me;
                vrHeadSetDevice = me.HeadSetDevice;
                userDeviceTrackingMethod = me.ControllerTrackingMethod;
            }
        }
    }
}
