/*
 * Reports a free user's consumed usage time to the web service and logs the remaining usage it
 * sends back. ConsumeUsage builds the request, passes it to a new helper together with a success
 * and an error callback, and returns without waiting; the result arrives later in one of the two
 * handlers.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.FreeUser
{
    public class FreeUserUsageDevice : MonoBehaviour
    {        
        private float sendConsumeRequestPeriod = 60;
        private float timer;

        public void ConsumeUsage(float inPeriod)
        {
            Debug.Log("[FreeUserUsageDevice][ConsumeUsage][Enter]");
            Session.FreeUserConsumeUsageData freeUserConsumeUsageData = new Session.FreeUserConsumeUsageData();
            // The cast drops any fraction, so a period of 59.9 is reported as 59.
            freeUserConsumeUsageData.consumeUsage = (int)inPeriod;
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            vrMeetingWebServiceHelper.ConsumeUserUsageRequest(freeUserConsumeUsageData,
                new VrMeetingWebServiceHelper.FreeUserRemainingUsageDelegate(OnConsumeUsageComplete),
                new CallbackDefs.StringDelegate(OnConsumeUsageError));
            Debug.Log("[FreeUserUsageDevice][ConsumeUsage][Leave]");
        }

        /// <summary>
        /// Only logs the remaining usage; nothing in this class stores it or acts on it.
        /// </summary>
        void OnConsumeUsageComplete(Session.FreeUserRemaingUsageData inData)
        {
            Debug.Log("[FreeUserUsageDevice][OnConsumeUsageComplete][Enter]");
            // A null result is accepted silently and only the enter and leave lines are logged.
            if(inData!=null)
            {
                Debug.Log("[FreeUserUsageDevice][OnConsumeUsageComplete] remaingUsage : " + inData.remaingUsage.ToString());
            }
            Debug.Log("[FreeUserUsageDevice][OnConsumeUsageComplete][Leave]");
        }

        void OnConsumeUsageError(string inStr)
        {
            Debug.Log("[FreeUserUsageDevice][OnConsumeUsageError] Error : " + inStr);
        }
    }
}
