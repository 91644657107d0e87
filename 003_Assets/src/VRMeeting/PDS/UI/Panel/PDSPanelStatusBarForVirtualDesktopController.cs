/*
 * Status bar controller for the virtual desktop panel, adding nothing to its base.
 */
using UnityEngine;
using CallbackDefs;
using VRMeeting.Data;
using VRMeeting.PDS.CoreLogic;

namespace VRMeeting.PDS.UI.Panel
{
	public class PDSPanelStatusBarForVirtualDesktopController : PDSStatusBarBaseController
	{
	}
}
