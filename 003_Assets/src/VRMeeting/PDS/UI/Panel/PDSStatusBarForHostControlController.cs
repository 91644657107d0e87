/*
 * Status bar controller for host control, with all behavior inherited unchanged.
 */
using UnityEngine;
using CallbackDefs;
using VRMeeting.Data;
using VRMeeting.PDS.CoreLogic;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.PDS.UI.Panel
{
	public class PDSStatusBarForHostControlController : PDSStatusBarBaseController
	{
	}
}
