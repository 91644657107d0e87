/*
 * Shows a single explore dialog after setup and reports done once its button is clicked.
 * StartTutorial marks the MR tutorial as passed in the personal saved data and requests a server
 * save before showing the dialog. The save callback only logs, so completion never waits on the
 * save or depends on its result. The dialog follows the player and uses the content key for the
 * no-mapping case.
 */
using UnityEngine;

namespace VRMeeting.Tutorial.MixedReality
{
    public class MixedRealityExploreAfterSetupTutorial : ITutorial
    {
        /// <summary>
        /// The prefab must carry an MRExploreDialogController, because the GetComponent result is
        /// used without a null check.
        /// </summary>
        [SerializeField] private GameObject dialogPrefab;
        private MRExploreDialogController dialogController;
        private bool isConfirm;

        public override string TutorialName()
        {
            return "MR - MR Explorer After Setup Tutorial";
        }

        public override bool IsTutorialDone()
        {
            return isConfirm;
        }

        public override void StartTutorial()
        {
            Debug.Log("[MixedRealityExploreAfterSetupTutorial::StartTutorial]");
            isConfirm = false;
            // The passed flag is written at start, not when the button is clicked, so it is saved
            // even if the dialog is never confirmed.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.MRTutorialPassed = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(OnSaveDataComplete);
            ShowExplorerDialog();
        }

        public override void UpdateTutorial()
        {

        }

        public override void StopTutorial()
        {
            Debug.Log("[MixedRealityExploreAfterSetupTutorial::StopTutorial]");
        }

        private void OnSaveDataComplete(bool succeed)
        {
            Debug.Log("[MixedRealityExploreAfterSetupTutorial::OnSaveDataComplete]");
        }

        private void ShowExplorerDialog()
        {
            Debug.Log("[MixedRealityExploreAfterSetupTutorial::ShowExplorerDialog]");
            // Reuses a live dialog; after Destroy, Unity's overloaded == null makes a destroyed
            // controller compare as null, so a later call instantiates a fresh one.
            if (dialogController == null)
            {
                var instance = UnityEngine.Object.Instantiate(dialogPrefab);
                dialogController = instance.GetComponent<MRExploreDialogController>();    
            }
            
            dialogController.TitleKey = "STRING_ARSpace_Tutorial_ExploreMRSpace_Title";
            dialogController.ContentKey = "STRING_ARSpace_Tutorial_ExploreMRSpace_NoMapping_Content";
            dialogController.ButtonKey = "STRING_Tutorial_Btn_Explore";
            dialogController.ButtonClickedCallback = OnDialogConfirmButtonClicked;
            // true here keeps the dialog in front of the player as they move.
            dialogController.SetAlwaysMoveInFrontOfPlayer(true);
        }

        private void OnDialogConfirmButtonClicked()
        {
            Debug.Log("[MixedRealityExploreAfterSetupTutorial::OnDialogConfirmButtonClicked] Start explore.");

            // The field is not cleared, but the destroyed object compares as null in Unity, which
            // keeps the check in ShowExplorerDialog working.
            if (dialogController != null)
            {
                UnityEngine.Object.Destroy(dialogController.gameObject);
            }
            isConfirm = true;
        }
    }
}
