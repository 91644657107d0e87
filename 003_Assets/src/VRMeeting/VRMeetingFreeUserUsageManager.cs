using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.BusinessProfile;
using VRMeeting.Events.WebRequest;
using VRMeeting.Session;

namespace VRMeeting
{
    public class VRMeetingFreeUserUsageManager : ManagerComponent<VRMeetingFreeUserUsageManager>
    {
        private int retryTimes = 0;
        private const int MaxRetryTimes = 3;

        //Unit: second
        private int remainTimes = -1;
        private int remainTimeMinute => remainTimes / 60;
        private bool isChecking = false;

        private void GetUserRemainingTime(VrMeetingWebServiceHelper.FreeUserRemainingUsageDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            var WebServiceHelper = new VrMeetingWebServiceHelper();
            WebServiceHelper.GetUserRemainingUsageRequest(inCb, inErrCb);
        }

        private void OnGetUserRemainingTimeSuccess(FreeUserRemaingUsageData inData)
        {
            if(inData != null)
            {
                Debug.Log("[VRMeetingFreeUserUsageManager::OnGetUserRemainingTimeSuccess] remain:" + inData.remaingUsage.ToString());
                remainTimes = (int)inData.remaingUsage;
                remainTimes = int.MaxValue;
                EventBus.TriggerEvent(new BProfileGetRemainingTimeEvent(remainTimeMinute));
            }
            else
            {
                Debug.LogError("[VRMeetingFreeUserUsageManager::OnGetUserRemainingTimeSuccess] Unexpect case, data is null.");
            }
            this.isChecking = false;
        }

        private void OnGetUserRemainingTimeError(string sResult)
        {
            Debug.Log("[VRMeetingFreeUserUsageManager::OnGetUserRemainingTimeError] result:" + sResult);
            if(retryTimes < MaxRetryTimes)
            {
                GetUserRemainingTime();
            }
            else
            {
                Debug.Log("[VRMeetingFreeUserUsageManager::GetUserRemainingTime] Retry too much time. Force quit application.");
                EventBus.TriggerEvent(new WebRequestGetRemainingTimeErrorEvent());
                isChecking = false;
            }
        }

        private void GetUserRemainingTime()
        {
            Debug.Log("[VRMeetingFreeUserUsageManager::GetUserRemainingTime] retryTimes: " + retryTimes.ToString());
            GetUserRemainingTime(OnGetUserRemainingTimeSuccess, OnGetUserRemainingTimeError);
            isChecking = true;
            retryTimes++;
        }

        public void UpdateUserRemainingTime()
        {
            if(VRMeetingDataManager.instance.UsersData.Me.UserPaidType != ESyncPaidType.Free)
            {
                Debug.Log("[VRMeetingFreeUserUsageManager::UpdateUserRemainingTime] Not free user, don't update remaining time.");
                return;
            }
            if (isChecking == false)
            {
                Debug.Log("[VRMeetingFreeUserUsageManager::UpdateUserRemainingTime] Start get user remaining time");
                retryTimes = 0;
                remainTimes = -1;
                GetUserRemainingTime();
            }
            else
            {
                Debug.Log("[VRMeetingFreeUserUsageManager::UpdateUserRemainingTime] It's waiting response.");
            }
        }

        public bool GetUserRemainingTime(out int returnValue)
        {
            returnValue = remainTimeMinute;

            if (isChecking == false)
            {
                if (remainTimes == -1)
                {
                    Debug.LogError("[VRMeetingFreeUserUsageManager::GetUserRemainingTime] Unexpect case, re-get remaining time again.");
                    UpdateUserRemainingTime();
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
