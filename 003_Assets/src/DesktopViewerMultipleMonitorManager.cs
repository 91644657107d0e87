/*
 * Keeps one shared desktop screen in the scene in step with share and unshare events from the
 * event bus. A share event records its sender as presenter, compares that id with the local
 * profile id, and spawns either the presenter prefab or the viewer prefab at one fixed pose. While
 * the local user presents, each player join re-raises the share event on the local bus. An unshare
 * event destroys whichever screen the current role owns and clears the presenter state.
 * SharedDesktopViewer and UnShareDesktopViewer only send messages through the multiplayer manager
 * and never create or destroy screens themselves.
 */
using System;
using UnityEngine;
using CommonComponent;
using SyncImage;
using uWindowCapture;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.VirtualDesktop;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.VirtualDesktopManager;


public class DesktopViewerMultipleMonitorManager : MonoBehaviour
{
	public static DesktopViewerMultipleMonitorManager desktopViewerDisplayScreenManager;

	[SerializeField]
	private GameObject presenterDisplayScreenPrefab;

	[SerializeField] 
	private GameObject presenterDisplayScreenObj;

	[SerializeField] 
	private GameObject otherDisplayScreenPrefab;
	
	[SerializeField]
	private GameObject otherDisplayScreenObj;

	[SerializeField] 
	private GameObject pdsVirtualDesktopManagerPrefab;

	private bool isPresenterMe = false;

	/// <summary>
	/// An empty value means no share is in progress; IsSharing and SharedDesktopViewer both test
	/// for that.
	/// </summary>
	public string presenterId = string.Empty;
	
	/// <summary>
	/// Finds the first active instance in the scene on first use and caches it; when none exists it
	/// logs an error and returns null.
	/// </summary>
	public static DesktopViewerMultipleMonitorManager instance
	{
		get
		{
			if (!desktopViewerDisplayScreenManager)
			{
				desktopViewerDisplayScreenManager = FindObjectOfType(typeof(DesktopViewerMultipleMonitorManager)) as DesktopViewerMultipleMonitorManager;
 
				if (!desktopViewerDisplayScreenManager)
				{
					Debug.LogError("There need to be one active DesktopViewerMultipleMonitorManager script on a GameObject in your scene.");
				}
			}
 
			return desktopViewerDisplayScreenManager;
		}
	}

	public bool IsPresenterMe
	{
		get
		{
			return isPresenterMe;
		}
	}

	public string PresenterId
	{
		get
		{
			return presenterId;
		}
	}
	
	void Start()
	{
		// These subscriptions are removed only in OnDestroy, so the handlers stay registered while
		// the component is disabled.
		EventBus.StartListeningEvent<VRMeetingMultiplayerDesktopViewerShareEvent>(OnDesktopSharedEvent);
		EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinRoom);
		EventBus.StartListeningEvent<VRMeetingMultiplayerDesktopViewerUnShareEvent>(OnDesktopViewerUnshared);
		EventBus.StartListeningEvent<InstantiatePdsVirtualDesktopManagerEvent>(OnInstantiatePdsVirtualDesktopManagerEvent);
	}

	void OnDestroy()
	{
		EventBus.StopListeningEvent<VRMeetingMultiplayerDesktopViewerShareEvent>(OnDesktopSharedEvent);
		EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinRoom);
		EventBus.StopListeningEvent<VRMeetingMultiplayerDesktopViewerUnShareEvent>(OnDesktopViewerUnshared);
		EventBus.StopListeningEvent<InstantiatePdsVirtualDesktopManagerEvent>(OnInstantiatePdsVirtualDesktopManagerEvent);
	}

	void OnDisable()
	{
		// Only the local presenter sends an unshare message here; a viewer's screen and presenter
		// state are left unchanged.
		UnShareDesktopViewer();
	}

	void OnDesktopSharedEvent(VRMeetingMultiplayerDesktopViewerShareEvent theEvent)
	{
		// The flag is reset first so that a share event from another player clears a stale
		// local-presenter flag. Example: local id "a" and sender "b" leave it false, so the viewer
		// prefab is spawned.
		isPresenterMe = false;
		presenterId = theEvent.senderPlayerId;
		if (theEvent.senderPlayerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
		{
			isPresenterMe = true;
		}
		
		if (isPresenterMe)
		{
			SelfSharedDesktopViewer();
		}
		else
		{
			OtherSharedDesktopViewer();
		}
	}

	void OnOtherPlayerJoinRoom(OtherPlayerJoinedRoomEvent theEvent)
	{
		if (IsPresenterMe)
		{
			// The re-raised event reaches OnDesktopSharedEvent, which skips spawning because the
			// presenter screen already exists.
			EventBus.TriggerEvent(new VRMeetingMultiplayerDesktopViewerShareEvent(PresenterId));
		}
	}

	void OnDesktopViewerUnshared(VRMeetingMultiplayerDesktopViewerUnShareEvent theEvent)
	{
		// The screen to destroy depends on the role set at share time, so this must run before the
		// flags are cleared below.
		if (IsPresenterMe)
		{
			if (presenterDisplayScreenObj != null)
			{
				Destroy(presenterDisplayScreenObj);
			}
		}
		else
		{
			if (otherDisplayScreenObj != null)
			{
				Destroy(otherDisplayScreenObj);
			}
		}

		presenterId = String.Empty;
		isPresenterMe = false;
	}

	private void OnInstantiatePdsVirtualDesktopManagerEvent(InstantiatePdsVirtualDesktopManagerEvent theEvent)
	{
		// The manager is created at most once: nothing happens when an instance already exists or
		// no prefab is assigned.
		if (PDSVirtualDesktopManager.instance == null && pdsVirtualDesktopManagerPrefab != null)
		{
			Debug.Log("[DesktopViewerMultipleMonitorManager::OnInstantiatePdsVirtualDesktopManagerEvent] Instantiate pds virtual desktop manager");
			Instantiate(pdsVirtualDesktopManagerPrefab);
		}
	}

	private void SelfSharedDesktopViewer()
	{
		// The null check stops repeat share events from spawning duplicates. A screen destroyed on
		// unshare compares equal to null in Unity, so the next share creates it again.
		if (presenterDisplayScreenObj == null)
		{
			//	Self
			presenterDisplayScreenObj = GameObject.Instantiate(presenterDisplayScreenPrefab);
			presenterDisplayScreenObj.transform.position = new Vector3(6.400927f, 4.298998f, -8.162992f);
			presenterDisplayScreenObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			presenterDisplayScreenObj.transform.rotation = Quaternion.Euler(0.0f, -37.999f , 0.008f);
		}
	}

	private void OtherSharedDesktopViewer()
	{
		if (otherDisplayScreenObj == null)
		{
			//	Other
			otherDisplayScreenObj = GameObject.Instantiate(otherDisplayScreenPrefab);
			// The viewer screen uses the same pose as the presenter screen, so both roles see it
			// in one place.
			otherDisplayScreenObj.transform.position = new Vector3(6.400927f, 4.298998f, -8.162992f);
			otherDisplayScreenObj.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			otherDisplayScreenObj.transform.rotation = Quaternion.Euler(0.0f, -37.999f , 0.008f);
		}
	}

	public bool IsSharing()
	{
		return !string.IsNullOrEmpty(presenterId);
	}
	
	public void SharedDesktopViewer()
	{
		// A share request is sent only when nobody is presenting.
		if (string.IsNullOrEmpty(presenterId))
		{
			VRMeetingMultiplayerManager.instance.SendShareDesktopViewerMessage();
		}
	}

	public void UnShareDesktopViewer()
	{
		if (IsPresenterMe)
		{
			VRMeetingMultiplayerManager.instance.SendUnShareDesktopViewerMessage();
		}
	}
}
