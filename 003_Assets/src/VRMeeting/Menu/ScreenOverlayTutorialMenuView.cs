/*
 * Fills a scroll and zoom tutorial overlay with localized titles, action hints and a press-trigger
 * prompt, and picks the board pictures that match the right-hand controller. ChangeAppearance sets
 * the two titles and adjusts the prompt size for Russian, then calls
 * ChangeAppearanceBaseOnController. That method reads the controller render model type from
 * VRSystem and the local user's tracking method from VRMeetingDataManager. Each branch sets the
 * three texts, shows or hides the prompt, and puts one texture on each board.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Users;

namespace VRMeeting.Menu
{
    public class ScreenOverlayTutorialMenuView : MenuView
    {
        [SerializeField]
        private TMPro.TMP_Text scrollTitle;

        [SerializeField]
        private TMPro.TMP_Text scrollAction;

        [SerializeField]
        private TMPro.TMP_Text zoomTitle;

        [SerializeField]
        private TMPro.TMP_Text zoomAction;

        [SerializeField]
        private TMPro.TMP_Text pressTrigger;

        [SerializeField]
        private Renderer scrollBoardRenderer;

        [SerializeField]
        private Renderer zoomBoardRenderer;

        /// <summary>
        /// The scroll and zoom textures come in pairs per controller family, and each branch below
        /// assigns one pair. There are no Quest-specific textures because Quest reuses the Rift
        /// pair.
        /// </summary>
        [SerializeField]
        private Texture scrollTextureCosmos;

        [SerializeField]
        private Texture scrollTextureFocus3Dof;

        [SerializeField]
        private Texture scrollTextureFocus6Dof;

        [SerializeField]
        private Texture scrollTextureVive;

        [SerializeField]
        private Texture scrollTextureOculusRift;

        [SerializeField]
        private Texture scrollTextureValveIndex;

        [SerializeField]
        private Texture zoomTextureCosmos;

        [SerializeField]
        private Texture zoomTextureFocus3Dof;

        [SerializeField]
        private Texture zoomTextureFocus6Dof;

        [SerializeField]
        private Texture zoomTextureVive;

        [SerializeField]
        private Texture zoomTextureOculusRift;

        [SerializeField]
        private Texture zoomTextureValveIndex;

        /// <summary>
        /// Entry point for refreshing the overlay, for example after a language change. The titles
        /// do not depend on the controller, so they are set here before the controller-specific
        /// part.
        /// </summary>
        public void ChangeAppearance()
        {
            scrollTitle.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Title");
            zoomTitle.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Title");

            // The font size is only ever set in this branch. After a later switch from ru-RU to
            // another language, the prompt keeps 1.6 because nothing here restores the previous
            // size.
            if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "ru-RU")
            {
                pressTrigger.fontSize = 1.6f;
            }

            ChangeAppearanceBaseOnController();
        }

        private void ChangeAppearanceBaseOnController()
        {
            // The local user is read for every controller type, although only the Focus branch
            // uses its tracking method.
            User me = VRMeetingDataManager.instance.UsersData.Me;

            VRControllerRenderModelType rightHandControllerModelType = VRSystem.instance.RightControllerManager.GetRenderModelType();
            Debug.Log("[ScreenOverlayTutorialMenuView][ChangeAppearanceBaseOnController] tempRightHandControllerModelType : " + rightHandControllerModelType.ToString());
            // A Focus controller is split by tracking method. _6DoFControllerTracking selects the
            // 6DoF strings and textures, and any other tracking value falls to the 3DoF set. The
            // press-trigger prompt is hidden in both cases.
            if (VRControllerRenderModelType.Focus == rightHandControllerModelType)
            {
                UserDeviceTrackingMethod tempControllerTrackingMethod = me.ControllerTrackingMethod;

                if (UserDeviceTrackingMethod._6DoFControllerTracking == tempControllerTrackingMethod)
                {
                    scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_Focus6DOF");
                    zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_Focus6DOF");
                    pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_Focus6DOF");
                    pressTrigger.gameObject.SetActive(false);

                    // Renderer.material gives this renderer its own material instance, so changing
                    // _MainTex here does not alter the shared material asset used by other
                    // renderers.
                    scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureFocus6Dof);
                    zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureFocus6Dof);
                }
                else
                {
                    scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_Focus3DOF");
                    zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_Focus3DOF");
                    pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_Focus3DOF");
                    pressTrigger.gameObject.SetActive(false);

                    scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureFocus3Dof);
                    zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureFocus3Dof);
                }
            }
            else if (VRControllerRenderModelType.Horus == rightHandControllerModelType)
            {
                scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_Cosmos");
                zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_Cosmos");
                pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_Cosmos");
                pressTrigger.gameObject.SetActive(true);

                scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureCosmos);
                zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureCosmos);
            }
            else if (VRControllerRenderModelType.Oculus == rightHandControllerModelType)
            {
                scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_OculusRift");
                zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_OculusRift");
                pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_OculusRift");
                pressTrigger.gameObject.SetActive(true);

                scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureOculusRift);
                zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureOculusRift);
            }
            else if (VRControllerRenderModelType.OculusQuest == rightHandControllerModelType)
            {
                scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_OculusRift");
                zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_OculusRift");
                pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_OculusRift");
                pressTrigger.gameObject.SetActive(true);

                scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureOculusRift);
                zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureOculusRift);
            }
            else if (VRControllerRenderModelType.Index == rightHandControllerModelType)
            {
                scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_ValveIndex");
                zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_ValveIndex");
                pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_ValveIndex");
                pressTrigger.gameObject.SetActive(true);

                scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureValveIndex);
                zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureValveIndex);
            }
            else
            {
                scrollAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Scroll_Action_Vive");
                zoomAction.text = LanguageManager.Instance.GetTextValue("STRING_PdfTutorial_Zoom_Action_Vive");
                pressTrigger.text = LanguageManager.Instance.GetTextValue("STRING_PressTrigger_Vive");
                pressTrigger.gameObject.SetActive(false);

                scrollBoardRenderer.material.SetTexture("_MainTex", scrollTextureVive);
                zoomBoardRenderer.material.SetTexture("_MainTex", zoomTextureVive);
            }
        }
    }
}
