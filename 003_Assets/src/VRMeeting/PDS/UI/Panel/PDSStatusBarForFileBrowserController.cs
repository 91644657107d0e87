/*
 * Status bar controller for the file browser that keeps the base ray-drag behavior and logs a line
 * when a drag starts and when it ends.
 */
using CallbackDefs;
using UnityEngine;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.PDS.UI.Panel
{
	public class PDSStatusBarForFileBrowserController : PDSStatusBarBaseController
	{
		protected override void OnStartDragByRay(object inHand) {
			base.OnStartDragByRay(inHand);

			Debug.Log("[PDSStatusBarForFileBrowserController][OnStartDragByRay]");
		}

		protected override void OnEndDragByRay(object inHand) {
			base.OnEndDragByRay(inHand);

			Debug.Log("[PDSStatusBarForFileBrowserController][OnEndDragByRay]");
		}
	}
}
