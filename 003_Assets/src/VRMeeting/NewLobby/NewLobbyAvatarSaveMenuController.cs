/*
 * Uploads the current avatar data, marks it as the activated avatar, and reports the outcome in a
 * result menu. Success requires both server steps to succeed and the upload to return an Id. Every
 * outcome, success or failure, ends in OpenMenu, which shows the matching localized text and
 * starts an auto-close timer. The timer or the confirm button then passes isSavedSucc to the
 * single registered closed listener.
 */
using System.Collections;
using UnityEngine;
using VRAvatar.AvatarData;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    public class NewLobbyAvatarSaveMenuController : MenuController
    {
        /// <summary>
        /// Seconds the result menu stays open before OnConfirmBtnClick runs on its own.
        /// </summary>
        [SerializeField] private float autoCloseTime = 3.0f;

        [SerializeField] private SmartLocalizationTextHelper succLocalizationTextHelper;
        [SerializeField] private SmartLocalizationTextHelper failLocalizationTextHelper;

        private NewLobbyAvatarSaveMenuView confirmMenuView;
        /// <summary>
        /// Holds one listener; AddMenuClosedListener replaces rather than adds.
        /// </summary>
        private System.Action<bool> onMenuClosedEvent;

        private Coroutine autoCloseCoroutine;

        private bool isSavedSucc = false;

        protected override void SetMenuView(MenuView view)
        {
            confirmMenuView = view as NewLobbyAvatarSaveMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        public void UploadAvatarData()
        {
            Debug.Log($"[NewLobbyAvatarSaveMenuController::OnSaveBtnClick] Start uploading avatar data");
            // Starts as true and is overwritten by whichever outcome callback runs.
            isSavedSucc = true;
            UploadAvatarDataByAvatarId();
        }

        void UploadAvatarDataByAvatarId()
        {
            if (VRMeetingAvatarCreatorManager.instance.CurrentAvatarData != null)
            {
                VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarData(OnUploadAvatarDataSuccess, OnUploadAvatarDataFailed);
            }
            else
            {
                OnUploadAvatarDataFailed("No Avatar Data!");
            }
        }

        void OnUploadAvatarDataSuccess(VRAvatarData tempAvatarData)
        {
            // A reported success without an Id is treated as a failure.
            if (!tempAvatarData.Id.HasValue)
            {
                OnUploadAvatarDataFailed("Upload data success but invalid avatar id!");
                return;
            }
            
            Debug.Log($"[NewLobbyAvatarCreatorMenuController::OnUploadAvatarDataSuccess] Id: {tempAvatarData.Id}, Update time: {tempAvatarData.UpdateTime}");
            // Second request: only once activation succeeds are the user's AvatarInfo index and id
            // string updated to match the uploaded avatar.
            VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(
                () =>
                {
                    Debug.Log($"[NewLobbyAvatarCreatorMenuController::OnUploadAvatarDataSuccess] UploadCurrentAvatarAsActivated success");
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = tempAvatarData.ModelData.AvatarIndex;
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId = tempAvatarData.Id.Value.ToString();
                    isSavedSucc = true;
                    OpenMenu();
                },OnSetActiveAvatarFailed);
        }

        void OnUploadAvatarDataFailed(string message)
        {
            Debug.LogError($"[NewLobbyAvatarCreatorMenuController::OnUploadAvatarDataFailed] {message}");
            isSavedSucc = false;
            OpenMenu();
        }

        void OnSetActiveAvatarFailed(string message)
        {
            Debug.LogError($"[NewLobbyAvatarCreatorMenuController::OnSetActiveAvatarFailed] {message}");
            isSavedSucc = false;
            OpenMenu();
        }

        void OpenMenu()
        {
            if (isSavedSucc)
            {
                failLocalizationTextHelper.enabled = false;
                succLocalizationTextHelper.enabled = true;
            }
            else
            {
                succLocalizationTextHelper.enabled = false;
                failLocalizationTextHelper.enabled = true;
            }

            confirmMenuView.OpenMenu();

            // Stops a timer left from an earlier open, so at most one auto-close is pending.
            if (autoCloseCoroutine != null)
            {
                StopCoroutine(autoCloseCoroutine);
            }

            autoCloseCoroutine = StartCoroutine(CoroutineCloseMenu());
        }

        IEnumerator CoroutineCloseMenu()
        {
            yield return new WaitForSeconds(autoCloseTime);
            OnConfirmBtnClick();
        }

        public void AddMenuClosedListener(System.Action<bool> actionEvent)
        {
            onMenuClosedEvent = actionEvent;
        }

        public void OnConfirmBtnClick()
        {
            // Clearing the stored coroutine lets a later OpenMenu start fresh. The listener must
            // already be registered, because it is invoked without a null check.
            if (autoCloseCoroutine != null)
            {
                StopCoroutine(autoCloseCoroutine);
                autoCloseCoroutine = null;
            }

            onMenuClosedEvent(isSavedSucc);
        }
    }
}
