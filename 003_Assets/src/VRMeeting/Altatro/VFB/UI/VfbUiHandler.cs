using UnityEngine;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.UI
{
    // Creates, places and removes the VFB session uis: create / edit session, invite participants and session info.
    public class VfbUiHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject dynamicSessionUiPrefab;
        [SerializeField]
        private GameObject inviteParticipantUiPrefab;
        [SerializeField]
        private GameObject dynamicSessionInfoUiPrefab;

        private VfbDynamicSessionUiController dynamicSessionUi;
        private VfbInviteParticipantPanelController inviteParticipantUi;
        private VfbDynamicSessionInfoUiController dynamicSessionInfoUi;

        // True when the create session ui was opened again because creating or updating the session failed.
        public bool IsCreateOrUpdateFailedBack { get; private set; }

        /// <summary>
        /// An open ui is reused and only moved. Null data leaves its current model in place.
        /// </summary>
        public void ShowDynamicSessionUi(Vector3 inPos, Vector3 inRot, VfbDynamicSessionUiModel inData, bool inIsCreateOrUpdateFailedBack)
        {
            IsCreateOrUpdateFailedBack = inIsCreateOrUpdateFailedBack;
            VfbDynamicSessionUiController tempUi = GetOrCreate(ref dynamicSessionUi, dynamicSessionUiPrefab, inPos, inRot);
            if (null != tempUi && null != inData)
            {
                tempUi.SetVfbDynamicSessionUiModel(inData);
            }
        }

        /// <summary>
        /// This overload always clears IsCreateOrUpdateFailedBack. The emails are set even when
        /// inData is null.
        /// </summary>
        public void ShowDynamicSessionUi(Vector3 inPos, Vector3 inRot, DynamicSessionData inData, string[] inEmails)
        {
            IsCreateOrUpdateFailedBack = false;
            VfbDynamicSessionUiController tempUi = GetOrCreate(ref dynamicSessionUi, dynamicSessionUiPrefab, inPos, inRot);
            if (null != tempUi)
            {
                if (null != inData)
                {
                    tempUi.SetVfbDynamicSessionUiModel(inData);
                }
                tempUi.SetEmails(inEmails);
            }
        }

        public void HideDynamicSessionUi()
        {
            DestroyUi(ref dynamicSessionUi);
        }

        public void ShowInviteParticipantUi(string inOrgId, string inSpaceId, string inSpaceName, DynamicSessionDataWithMultiDay inSessionData,
            long inEditingSessionId, bool inNeedToSendReminderEmail, Vector3 inPos, Vector3 inRot)
        {
            // Returns without setting any data when the prefab is missing or lacks the controller.
            VfbInviteParticipantPanelController tempUi = GetOrCreate(ref inviteParticipantUi, inviteParticipantUiPrefab, inPos, inRot);
            if (null == tempUi)
            {
                return;
            }
            Debug.Log("[VfbUiHandler][ShowInviteParticipantUi] space : " + inSpaceId);
            tempUi.SetOrg(inOrgId);
            tempUi.SetSpaceName(inSpaceName);
            tempUi.SetCreateSessionData(inSessionData);
            tempUi.SetEditingSessionId(inEditingSessionId);
            tempUi.SetNeedToSendReminderEmail(inNeedToSendReminderEmail);
        }

        public void HideInviteParticipantUi()
        {
            DestroyUi(ref inviteParticipantUi);
        }

        public void ShowDynamicSessionInfoUi(Vector3 inPos, Vector3 inRot, DynamicSessionDataArray inSessionDatas, string inRoomId, string inSpaceName, string inCustomSceneName)
        {
            VfbDynamicSessionInfoUiController tempUi = GetOrCreate(ref dynamicSessionInfoUi, dynamicSessionInfoUiPrefab, inPos, inRot);
            if (null == tempUi)
            {
                return;
            }
            Debug.Log("[VfbUiHandler][ShowDynamicSessionInfoUi] room : " + inRoomId);
            tempUi.SetData(inSessionDatas);
            tempUi.SetSpaceData(inSpaceName, inCustomSceneName);
        }

        public void HideDynamicSessionInfoUi()
        {
            DestroyUi(ref dynamicSessionInfoUi);
        }

        /// <summary>
        /// Keeps at most one instance per field, and ioUi is written through so the caller's field
        /// holds it. Unity makes a destroyed ui compare equal to null, so it is created again.
        /// </summary>
        private T GetOrCreate<T>(ref T ioUi, GameObject inPrefab, Vector3 inPos, Vector3 inRot) where T : UnityEngine.Component
        {
            if (null == ioUi)
            {
                if (null == inPrefab)
                {
                    Debug.LogError("[VfbUiHandler][GetOrCreate] No prefab for " + typeof(T).Name);
                    return null;
                }
                GameObject tempObj = Instantiate(inPrefab);
                ioUi = tempObj.GetComponent<T>();
                // On failure ioUi stays null, so the next call instantiates again.
                if (null == ioUi)
                {
                    Debug.LogError("[VfbUiHandler][GetOrCreate] Prefab has no " + typeof(T).Name);
                    Destroy(tempObj);
                    return null;
                }
            }
            ioUi.transform.position = inPos;
            // inRot is Euler angles in degrees. Position and rotation are world space and are set
            // on every call, even for a ui that already exists.
            ioUi.transform.rotation = Quaternion.Euler(inRot);
            ioUi.gameObject.SetActive(true);
            return ioUi;
        }

        private void DestroyUi<T>(ref T ioUi) where T : UnityEngine.Component
        {
            if (null != ioUi)
            {
                // Destroy only takes effect at the end of the frame. Clearing the field right away
                // lets a Show in the same frame create a fresh instance.
                Destroy(ioUi.gameObject);
                ioUi = null;
            }
        }
    }
}
