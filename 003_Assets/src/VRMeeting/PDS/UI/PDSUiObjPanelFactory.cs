/*
 * Creates a panel from a prefab template chosen by the requested controller type. CreatePanel
 * lowercases the full name of T and picks the template for the first panel name that name
 * contains. It then instantiates the template at the scene root with zero position and identity
 * rotation and returns the T component on the copy. Every failure path logs an error and returns
 * null, so callers must check the result.
 */
using System;
using UnityEngine;

using Callback = System.Action<VRMeeting.PDS.UI.Panel.PDSUiObjPanelFactory>;
using IntentID = System.String;

namespace VRMeeting.PDS.UI { namespace Panel {
	public class PDSUiObjPanelFactory : PDSUiObjFactory {
		readonly string FILE_BROWSER_TYPE_NAME = "PanelFileBrowser";
		readonly string WEB_BROWSER_TYPE_NAME = "PanelWebBrowser";
		readonly string VIRTAUL_DESKTOP_TYPE_NAME = "PanelVirtualDesktop";
		readonly string TEAMS_TYPE_NAME = "PanelTeams";
		readonly string SETTINGS_TYPE_NAME = "PanelSettings";
		readonly string HOST_CONTROL_TYPE_NAME = "PanelHostControl";
		readonly string WHITEBOARD_TYPE_NAME = "PanelWhiteboard";
		readonly string ADDRESS_BOOK_TYPE_NAME = "PanelAddressBook";


		public T CreatePanel<T>() where T : PDSPanelBaseController {
			// Type.ToString gives the full name, namespace included. Matching is a
			// case-insensitive substring test in the order below, so the first panel name found
			// anywhere in that name wins. For example, a type named PDSPanelWhiteboardController
			// contains "panelwhiteboard" and gets the whiteboard template.
			string tempTypeName = typeof( T ).ToString( ).ToLower( );
			Debug.Log( "[PDSUiObjPanelFactory][CreatePanel] tempTypeName : " + tempTypeName );
			GameObject tempTargetGo = null;
			if( tempTypeName.Contains( FILE_BROWSER_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelFileBrowserTemplate;
			} else if( tempTypeName.Contains( WEB_BROWSER_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelWebBrowserTemplate;
			} else if( tempTypeName.Contains( VIRTAUL_DESKTOP_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelVirtualDesktopTemplate;
			} else if( tempTypeName.Contains( TEAMS_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelTeamsTemplate;
			} else if( tempTypeName.Contains( SETTINGS_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelSettingsTemplate;
			} else if( tempTypeName.Contains( HOST_CONTROL_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelHostControlTemplate;
			} else if( tempTypeName.Contains( WHITEBOARD_TYPE_NAME.ToLower( ) ) ) {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelWhiteboardTemplate;
			} else if( tempTypeName.Contains( ADDRESS_BOOK_TYPE_NAME.ToLower( ) ) ) {
				tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsAddressBook;
			} else {
				Debug.LogError( "[PDSUiObjPanelFactory][CreatePanel] Unknown type name : " + tempTypeName );
            }

			if( null != tempTargetGo ) {
				GameObject newGameObj = GameObject.Instantiate( tempTargetGo );

				if ( null != newGameObj ) {
					// With no parent, the zero local position and identity rotation put the panel
					// at the world origin, unrotated.
					newGameObj.transform.parent = null;
					newGameObj.transform.localPosition = Vector3.zero;
					newGameObj.transform.localRotation = Quaternion.identity;

					T newControllerHandler = newGameObj.GetComponent<T>( );
					if( null != newControllerHandler ) {
						return newControllerHandler;
					} else {
						Debug.LogError( "[PDSUiObjPanelFactory][CreatePanel] Object created, but cannot get component : " + tempTypeName );
						// The copy is destroyed at once, so a template without the requested
						// component leaves no stray object behind.
						GameObject.DestroyImmediate( newGameObj );
						return null;
					}
				} else {
					Debug.LogError( "[PDSUiObjPanelFactory][CreatePanel] Unable to create game object of tempTargetGo : " + tempTargetGo.name );
					return null;
                }

			} else {
				Debug.LogError( "[PDSUiObjPanelFactory][CreatePanel] tempTargetGo is null" );
				return null;
			}
		}
	}
} }
