namespace VRMeeting.Menu
{
	// The control menu of the extra (flat) big screen: shows its presenter and the controls as the main screen's menu does.
	public class ExtraScreenControlMenuController : ScreenControlMenuController
	{
	}
}
