/*
 * Offers the survival guide with a start-or-later dialog, unless saved progress shows it was
 * already passed for this kind of room. StartTutorial clears both outcome flags. It then reads a
 * separate passed flag for personal-space rooms and for other rooms, and either marks itself
 * canceled at once or opens the dialog. The dialog's button callbacks set isConfirmed or
 * isCanceled and close the menu, and IsTutorialDone and IsTutorialCanceled simply report those
 * flags. The dialog controller is created on the first show and reused afterwards, and
 * StopTutorial closes it if one exists.
 */
using System;
using VRMeeting;
using VRMeeting.Enums;
using VRMeeting.Menu;
using VRMeeting.Tutorial;
using VRMeeting.UI;
using UnityEngine;

namespace VRMeeting.Tutorial.SurvivalGuide
{
    public class SurvivalGuideStartTutorial : ITutorial
    {
        /// <summary>
        /// Localization keys; title and message are passed into ShowDialog as parameters, while the
        /// two button keys are read straight from fields there.
        /// </summary>
        private string dialogTitleKey = "STRING_Tutorial_SurvivalGuide_OpeningTitle";
        private string dialogMessageKey = "STRING_Tutorial_SurvivalGuide_OpeningMessage";

        private string dialogConfirmBtnKey = "STRING_BtnHint_Start";
        private string dialogCancelBtnKey = "STRING_BtnHint_MaybeLater";

        private CommonConfirmMessageMenuController confirmMessageMenuController;
        /// <summary>
        /// Reset on every StartTutorial and set only by the skip path or a dialog callback.
        /// </summary>
        private bool isConfirmed = false;
        private bool isCanceled = false;

        public override string TutorialName()
        {
            return "Survival Guide - Survival Guide Start Tutorial";
        }

        public override bool IsTutorialDone()
        {
            // Only the confirm button counts as done; "maybe later" and the already-passed skip
            // both report canceled instead.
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

            // Personal-space rooms keep their own passed flag, so passing the guide in one kind of
            // room does not skip it in the other.
            bool tutorialDone = false;
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                tutorialDone = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed;
            }
            else
            {
                tutorialDone = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed;
            }

            if (tutorialDone)
            {
                Debug.Log("[SurvivalGuideStartTutorial::StartTutorial] SurvivalGuideTutorialPassed is true, skip.");
                // Ends as canceled rather than done, and no dialog is built, so the controller
                // field can stay null.
                isCanceled = true;
                return;
            }
            else
            {
                Debug.Log("[SurvivalGuideStartTutorial::StartTutorial] SurvivalGuideTutorialPassed is false.");
            }

            ShowDialog(dialogTitleKey, dialogMessageKey, OnConfirmed, OnCanceled);
        }

        /// <summary>
        /// No polling is needed; the outcome arrives only through the dialog callbacks.
        /// </summary>
        public override void UpdateTutorial()
        {

        }

        public override void StopTutorial()
        {
            // Null when the skip path ran and no dialog was ever created.
            if (confirmMessageMenuController != null)
            {
                confirmMessageMenuController.Close();
            }
        }

        private void ShowDialog(string dialogTitleLocalizationKey, string dialogMessageLocalizationKey, Action confirmButtonCallback, Action cancelButtonCallback)
        {
            // The instantiated menu is kept and reused by later StartTutorial calls.
            if (confirmMessageMenuController == null)
            {
                GameObject confirmMessageMenuObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.confirmOrCancelMessageMenuPrefab);
                confirmMessageMenuController = confirmMessageMenuObject.GetComponent<CommonConfirmMessageMenuController>();
            }

            confirmMessageMenuController.SetTitle(dialogTitleLocalizationKey);
            confirmMessageMenuController.SetMessage(dialogMessageLocalizationKey);
            confirmMessageMenuController.SetConfirmButtonText(dialogConfirmBtnKey);
            confirmMessageMenuController.SetCancelButtonText(dialogCancelBtnKey);
            confirmMessageMenuController.SetConfirmedCallback(confirmButtonCallback);
            confirmMessageMenuController.SetCanceledCallback(cancelButtonCallback);
            confirmMessageMenuController.SetAlwaysMoveInFrontOfPlayer(true);
            // Placed once in front of the player instead of trailing the user.
            confirmMessageMenuController.AlwaysFollowUser(false, Vector3.zero);

            // Asks the front menu manager to move the dialog in front of the player after a 2.5
            // second delay.
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(confirmMessageMenuController.transform, 2.5f);
            confirmMessageMenuController.Open();
        }

        private void OnConfirmed()
        {
            // The flag is set before closing so the choice is recorded even when the controller
            // reference is null.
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

        /// <summary>
        /// Logs whether saving progress succeeded.
        /// </summary>
        private void OnSaveProgressDataComplete(bool successful)
        {
            Debug.Log("[SurvivalGuideStartTutorial::OnSaveProgressDataComplete] successful: " + successful);
        }
    }
}
