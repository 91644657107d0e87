/*
 * Host-control status bar that adds nothing to the inherited base view.
 */
namespace VRMeeting.PDS.UI
{
	using Events.PDS;
	using Menu.InteractionMenu;
	using UI;
	using UnityEngine;

	public class PDSStatusBarForHostControlView : PDSStatusBarBaseView
	{

	}
}
