/*
 * Each frame, the portal button is shown and enabled while at least one session view reports a
 * valid showing, and hidden and disabled otherwise. SetupValidPeriod passes a start and end time
 * to one session chosen by index. The three serializable classes describe a response with a
 * version, an error and a list of accounts, each tied to a session id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.VFB
{
    public class FakeDynamicSpaceBoardView : MonoBehaviour
    {
	    [SerializeField]
        FakeDynamicSpaceBoardSingleSessionView[] singleSessions;

        [SerializeField]
        InteractButton openPortalBtn;

        private void Update()
        {
	        if (null == openPortalBtn)
	        {
		        return;
	        }
	        
	        // Check if there's any session valid.
	        if (IsAnySessionValid())
	        {
		        // The button is only touched when its enabled state differs from the wanted one,
		        // so it is not reset every frame.
		        if (!openPortalBtn.IsEnable)
		        {
			        openPortalBtn.SetBtnEnable(true);
			        openPortalBtn.gameObject.SetActive(true);
		        }
	        }
	        else
	        {
		        if (openPortalBtn.IsEnable)
		        {
			        openPortalBtn.SetBtnEnable(false);
			        openPortalBtn.gameObject.SetActive(false);
		        }
	        }
        }

        /// <summary>
        /// Stops at the first session that reports valid; a null or empty array gives false.
        /// </summary>
        bool IsAnySessionValid()
        {
	        if (null != singleSessions)
	        {
		        for (int i = 0; i < singleSessions.Length; i++)
		        {
			        if (singleSessions[i].IsShowingValid())
			        {
				        return true;
			        }
		        }
	        }
	        
	        return false;
        }
        
        public void SetupValidPeriod(int inIndex, int inStartHour, int inStartMin, int inEndHour, int inEndMin)
        {
	        if (null == singleSessions)
	        {
		        return;
	        }

	        // An index outside 0 to Length-1, such as 3 with three sessions, is ignored.
	        if (inIndex >= singleSessions.Length || inIndex < 0)
	        {
		        return;
	        }

	        singleSessions[inIndex].SetupValidTimePeriod(inStartHour, inStartMin, inEndHour, inEndMin);
        }

    }
    
    [Serializable]
    public class RegisterUserValidationOfDynamicSessionValidAccount
    {
	    public int id;
	    public int sessionId;
	    public string accountId;
    }    
    
    [Serializable]
    public class RegisterUserValidationOfDynamicSessionData
    {
	    public List<RegisterUserValidationOfDynamicSessionValidAccount> validAccounts;
    }

    
    [Serializable]
    public class RegisterUserValidationOfDynamicSessionResponse
    {
	    public string version;
	    public string error;
	    public RegisterUserValidationOfDynamicSessionData data;
    }
}
