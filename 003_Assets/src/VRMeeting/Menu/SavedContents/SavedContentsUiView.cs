/*
 * Presents the saved-contents panel. When created, it places itself in front of the headset. It
 * toggles the loading blocker and rebuilds the list of rows from a fetched model. Each row is
 * cloned from a template under the list parent, given its data and a link back to the controller,
 * and tracked so the next rebuild can destroy it. A missing or empty list clears the rows and
 * shows the no-contents message instead.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonComponent;
using TMPro;
using VRMeeting.Data.SavedContents;
using VRMeeting.Events.SavedContents;

using VRSystem = CommonComponent.VRSystem;
namespace VRMeeting.Menu.SavedContents
{
    public class SavedContentsUiView : MonoBehaviour
    {
        [SerializeField]
        private SavedContentsUiController uiController;

        [SerializeField]
        private SingleSavedContentsController singleSavedContentsControllerTemplate;
        [SerializeField]
        private GameObject loadingBlocker;
        [SerializeField]
        private GameObject closeBtnGo;
        [SerializeField]
        private GameObject mobileCloseBtnGo;
        [SerializeField]
        private Transform savedContentsListParent;
        [SerializeField]
        private TextMeshProUGUI noSavedContentsText;

        /// <summary>
        /// Holds only the rows this view created, so clearing never touches the template.
        /// </summary>
        private List<SingleSavedContentsController> singleSavedContentsControllers = new List<SingleSavedContentsController>();

        #region Unity
        private void Awake()
        {
            ShowInFrontOfHmd();
            // Passes its own game object so listeners can track the open panel. The controller
            // raises the matching close event.
            EventBus.TriggerEvent(new InformViewerOpenSavedContentsPanelEvent(this.gameObject));
        }
        #endregion

        #region
        public void ShowLoadinBlocker(bool inShow)
        {
            loadingBlocker.SetActive(inShow);
        }

        public void ShowInFrontOfHmd()
        {
            Debug.Log("[SavedContentsUiView][ShowInFrontOfHmd][Enter]");
            //calculate wanted pos and rotation
            Vector3 pos = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            CalcInFrontOfHmd(out pos, out rotation);
            // Scale is reset to 1 before placing, so the panel's size does not depend on the scale
            // it was spawned with.
            this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            this.transform.position = pos;
            this.transform.rotation = rotation;
            Debug.Log("[SavedContentsUiView][ShowInFrontOfHmd][Leave]");
        }
        private void CalcInFrontOfHmd(out Vector3 pos, out Quaternion rotation)
        {
            Transform hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // Places the panel 0.6 units along the headset's forward direction. A head at
            // (0,1.6,0) facing +Z puts it at (0,1.6,0.6). The rotation includes pitch, so looking
            // down tilts the panel.
            pos = hmdTransform.position + hmdTransform.forward * 0.6f;
            rotation = Quaternion.LookRotation(hmdTransform.forward);
        }

        public void GenerateSavedContents(SingleSavedContentsModels inData)
        {
            Debug.Log("[SavedContentsUiView][GenerateSavedContents][Enter]");
            // A null model, a null array and a zero length are all treated as having no saved
            // contents.
            if (inData == null || inData.savedContents == null || inData.savedContents.Length == 0)
            {
                Debug.LogError("[SavedContentsUiView][GenerateSavedContents][Leave] No saved contents");
                ClearSavedContents();
                noSavedContentsText.gameObject.SetActive(true);
                return;
            }
            ClearSavedContents();
            noSavedContentsText.gameObject.SetActive(false);
            for (int i = 0; i < inData.savedContents.Length; i++)
            {
                // Clones are activated explicitly below, so they become visible even when the
                // template itself is inactive.
                SingleSavedContentsController tempSingleSavedContentsController = Instantiate<SingleSavedContentsController>(singleSavedContentsControllerTemplate, savedContentsListParent);
                tempSingleSavedContentsController.SetData(inData.savedContents[i]);
                tempSingleSavedContentsController.SetParentUi(this.uiController);
                tempSingleSavedContentsController.gameObject.SetActive(true);
                singleSavedContentsControllers.Add(tempSingleSavedContentsController);
            }
            Debug.Log("[SavedContentsUiView][GenerateSavedContents][Leave]");
        }

        private void ClearSavedContents()
        {
            if (singleSavedContentsControllers.Count > 0)
            {
                for (int i = 0; i < singleSavedContentsControllers.Count; i++)
                {
                    // Destroy takes effect at the end of the frame, so old and new rows briefly
                    // exist together within one frame.
                    Destroy(singleSavedContentsControllers[i].gameObject);
                }
                singleSavedContentsControllers.Clear();
            }
        }
        #endregion
    }
}
