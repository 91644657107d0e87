/*
 * A tutorial step that asks whether to begin the survival guide. StartTutorial reads the stored
 * pass flag for the current room kind, personal or not. If the guide was already passed, the step
 * marks itself canceled without showing anything; otherwise it opens a confirm/cancel menu whose
 * buttons set the done or canceled flag and close the menu. The tutorial driver polls
 * IsTutorialDone and IsTutorialCanceled, and StopTutorial closes the menu if one exists. The menu
 * object is instantiated once and reused on later starts.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Menu;
using VRMeeting.UI;

namespace VRMeeting.Tutorial.SurvivalGuide
{
    public class PersonalSpaceSurvivalGuideStartTutorial : ITutorial
	{
        /// <summary>
        /// Created by ShowDialog the first time it is needed and kept afterwards; null until then.
        /// </summary>
        private CommonConfirmMessageMenuController confirmMessageMenuController = null;

        /// <summary>
        /// These two flags are the only results the driver reads; both are cleared at the start of
        /// each run.
        /// </summary>
        private bool isConfirmed = false;
        private bool isCanceled = false;

        /// <summary>
        /// Localization keys. Only the title and message are passed in per call, while the button
        /// keys stay fixed.
        /// </summary>
        private string dialogTitleKey = "STRING_Tutorial_SurvivalGuide_OpeningTitle_PersonalSpace";
        private string dialogMessageKey = "STRING_Tutorial_SurvivalGuide_OpeningMessage";
        private string dialogConfirmBtnKey = "STRING_BtnHint_Start";
        private string dialogCancelBtnKey = "STRING_BtnHint_MaybeLater";

        public override string TutorialName()
        {
            return "Survival Guide - Survival Guide Start Tutorial";
        }

        public override bool IsTutorialDone()
        {
            return isConfirmed;
        }

        public override bool IsTutorialCanceled()
        {
            return isCanceled;
        }

        public override void StartTutorial()
		{
            isConfirmed = false;
            isCanceled = false;

            bool isSurvivalGuidePassed = false;
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                isSurvivalGuidePassed = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed;
            }
            else
            {
                isSurvivalGuidePassed = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed;
            }
            if (isSurvivalGuidePassed)
            {
                Debug.Log("[PersonalSpaceSurvivalGuideStartTutorial::StartTutorial] SurvivalGuideTutorialPassed is true, skip.");
                // Reported as canceled rather than done. The driver then stops the chain and sets
                // the skip flag instead of advancing to the next step.
                isCanceled = true;
            }
            else
            {
                Debug.Log("[PersonalSpaceSurvivalGuideStartTutorial::StartTutorial] SurvivalGuideTutorialPassed is false.");
                ShowDialog(dialogTitleKey, dialogMessageKey, OnConfirmed, OnCanceled);
            }
        }

		/// <summary>
		/// Nothing to poll here; the state changes only through the button callbacks.
		/// </summary>
		public override void UpdateTutorial()
		{
		}

		public override void StopTutorial()
		{
            if (confirmMessageMenuController != null)
            {
                confirmMessageMenuController.Close();
            }
		}

        /// <summary>
        /// Positions the menu in front of the player without following them, then asks the
        /// front-menu manager to move it in front again after 2.5 s before opening it. A null
        /// callback leaves that button without a handler.
        /// </summary>
        private void ShowDialog(string dialogTitleLocalizationKey,
                        string dialogMessageLocalizationKey,
                        Action confirmButtonCallback = null,
                        Action cancelButtonCallback = null)
        {
            if (confirmMessageMenuController == null)
            {
                GameObject controllerMenu = 
                        GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab
                                .MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab);
                confirmMessageMenuController = controllerMenu.GetComponent<CommonConfirmMessageMenuController>();
            }

            confirmMessageMenuController.SetTitle(dialogTitleLocalizationKey);
            confirmMessageMenuController.SetMessage(dialogMessageLocalizationKey);
            confirmMessageMenuController.SetConfirmButtonText(dialogConfirmBtnKey);
            confirmMessageMenuController.SetCancelButtonText(dialogCancelBtnKey);
            confirmMessageMenuController.SetConfirmedCallback(confirmButtonCallback);
            confirmMessageMenuController.SetCanceledCallback(cancelButtonCallback);
            confirmMessageMenuController.SetAlwaysMoveInFrontOfPlayer(true);
            confirmMessageMenuController.AlwaysFollowUser(false, Vector3.zero);
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(confirmMessageMenuController.transform, 2.5f);
            confirmMessageMenuController.Open();
        }

        /// <summary>
        /// Closing the menu here means StopTutorial's later Close runs on an already-closed menu.
        /// </summary>
        private void OnConfirmed()
        {
            isConfirmed = true;
            if (confirmMessageMenuController != null)
            {
                confirmMessageMenuController.Close();
            }
        }

        private void OnCanceled()
        {
            isCanceled = true;
            if (confirmMessageMenuController != null)
            {
                confirmMessageMenuController.Close();
            }
        }

        private void OnSaveProgressDataComplete(bool successful)
        {
            Debug.Log("[PersonalSpaceSurvivalGuideStartTutorial::OnSaveProgressDataComplete] successful: " + successful.ToString());
        }
    }
}
