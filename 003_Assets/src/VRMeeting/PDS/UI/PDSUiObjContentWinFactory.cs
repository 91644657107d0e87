/*
 * Builds content windows from prefabs. The lower-cased full type name of T is matched against
 * fixed lower-case name fragments to pick a template prefab from the prefab manager. The chosen
 * prefab is instantiated, its creation time is published on the event bus, it is detached to the
 * world origin, and its component of type T is returned. Null is returned when no fragment
 * matches, when the picked prefab is null, or when the new object lacks T; in the last case the
 * new object is destroyed first.
 */
namespace VRMeeting.PDS.UI {
    using TimeUtils;
    using UnityEngine;
    using VRMeeting;
    using VRMeeting.Events.PlacedObjects;
    using VRMeeting.PDS.UI.ContentWindow;
    using CommonComponent;


    /// <summary>
    /// Pds the object content factory.
    /// </summary>
    public class PDSUiObjContentWinFactory : PDSUiObjFactory {

		/// <summary>
		/// Prefix for this factory's log lines.
		/// </summary>
		private const string LOGTAG = "[PDSUiObjContentWinFactory]";

		/// <summary>
		/// The fragments are lower case because they are compared with the lowered type name using
		/// Contains, so any namespace prefix is allowed. Example: a type whose name ends in
		/// PDSContentWindowPdfMenuController lowers to a string containing the PDF fragment, which
		/// picks the PDF template.
		/// </summary>
		private readonly string PPT_CONTENT_WINDOW_NAME = "pdscontentwindowpptmenucontroller";
		private readonly string PDF_CONTENT_WINDOW_NAME = "pdscontentwindowpdfmenucontroller";
		private readonly string PIC_CONTENT_WINDOW_NAME = "pdscontentwindowpicmenucontroller";
		private readonly string MOV_CONTENT_WINDOW_NAME = "pdscontentwindowmovmenucontroller";
		private readonly string MODEL_CONTENT_WINDOW_NAME = "pdscontentwindowmodelmenucontroller";
        private readonly string WEB_PAGE_CONTENT_WINDOW_NAME = "pdscontentwindowwebpagemenucontroller";
        private readonly string VIRTUAL_DESKTOP_CONTENT_WINDOW_NAME = "pdscontentwindowvirtualdesktopmenucontroller";
        private readonly string WHITEBOARD_CONTENT_WINDOW_NAME = "pdscontentwindowwhiteboardcontroller";

        /// <summary>
        /// Creates the content window.
        /// </summary>
        /// <returns>The content window.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T CreateContentWindow<T>() where T: PDSContentWindowBaseController {
			// Type.ToString gives the namespace-qualified name, which is then lowered so the match
			// ignores case.
			string tempTargetType = typeof(T).ToString().ToLower();
			Debug.Log( LOGTAG + "[CreateContentWindow] Try to create UI of type name : " + tempTargetType );

			GameObject tempTargetGo = null;
			// The first matching fragment wins. No fragment here is contained in another, so the
			// order of the checks does not change which one matches.
			if( tempTargetType.ToLower().Contains( PPT_CONTENT_WINDOW_NAME ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinPptTemplate;
			}
			else if( tempTargetType.ToLower().Contains( PDF_CONTENT_WINDOW_NAME ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinPdfTemplate;
			}
			else if( tempTargetType.ToLower().Contains( PIC_CONTENT_WINDOW_NAME ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinPicTemplate;
			}
			else if( tempTargetType.ToLower().Contains( MOV_CONTENT_WINDOW_NAME ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinMovTemplate;
			}
			else if( tempTargetType.ToLower().Contains( MODEL_CONTENT_WINDOW_NAME ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinModelTemplate;
			}
            else if (tempTargetType.ToLower().Contains(WEB_PAGE_CONTENT_WINDOW_NAME))
            {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinWebPageTemplate;
            }
            else if (tempTargetType.ToLower().Contains(VIRTUAL_DESKTOP_CONTENT_WINDOW_NAME))
            {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinVirtualDesktopTemplate;
            }
            else if( tempTargetType.ToLower().Contains( WHITEBOARD_CONTENT_WINDOW_NAME ) ) {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiCntWinWhiteboardTemplate;
			}
			else {
				// An unknown type leaves tempTargetGo null and ends in the null return at the
				// bottom.
				Debug.LogError( LOGTAG + "[CreateContentWindow] Unknown type name : " + tempTargetType  );
			}


			// A matched entry can still be null if the prefab manager has no template assigned;
			// that also ends in the final null return.
			if ( null != tempTargetGo ) {
				GameObject tempNewWindowGo = Object.Instantiate ( tempTargetGo ); 

				//NOTE : set Time stamp right after created
				EventBus.TriggerEvent(new RecordGameObjectCreateTimeEvent(tempNewWindowGo, TimeUtility.GetCurTimeStamp()));

				if ( null != tempNewWindowGo ) {
					// With no parent, local position and rotation equal world values, so the
					// window starts at the origin, unrotated. The caller must place it.
					tempNewWindowGo.transform.parent = null;
					tempNewWindowGo.transform.localPosition = Vector3.zero;
					tempNewWindowGo.transform.localRotation = Quaternion.identity;

					// GetComponent looks only on the root object of the instance, so the prefab's
					// root must carry T.
					T tempRet = tempNewWindowGo.GetComponent<T>();
					if ( null != tempRet ) {
						return tempRet;
					}
					else {
						Debug.LogError( LOGTAG + "[CreateContentWindow] Object created, but cannot get component : " + tempTargetType  );
						// The new object is removed right away so no unusable window stays in the
						// scene, although its creation-time event has already been sent.
						Object.DestroyImmediate( tempNewWindowGo );
						return null;
					}
				}
				// Logged when Instantiate yields null.
				Debug.LogError( LOGTAG + "[CreateContentWindow] Unable to create game object of tempTargetGo : " + tempTargetGo.name );
				return null;
			}

			Debug.LogError( LOGTAG + "[CreateContentWindow] tempTargetGo is null" );
			return null;
		}
	}
}
