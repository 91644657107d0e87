/*
 * Owns two cameras spawned as children from prefabs: a capture camera that renders square PNG
 * screenshots, and a spectator camera that, when toggled on, takes over the view and is flown with
 * CameraController. Keys read from setting drive everything in Update, and nothing happens there
 * until setting is assigned from outside. While sharing is on, the spectator camera's pose goes to
 * others through the multiplayer manager whenever it moves or a player joins. Pose messages from
 * other players arrive through EventBus and are mirrored as visualization objects kept in a
 * dictionary keyed by sender id.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using CommonComponent;
using VRMeeting.Multiplayer;

namespace VRMeeting.DebugFunctions
{
	public class ScreenCapturer : MonoBehaviour
	{
		/// <summary>
		/// Static copy of setting.UsingSpectatorCamera, updated on each toggle, so other code can
		/// read it without a reference to this component.
		/// </summary>
		public static bool IsSpectatorCameraEnabled = false;
		/// <summary>
		/// Update returns early while this is null, so it must be assigned before any key works.
		/// </summary>
		public ScreenCapturerSetting Setting
		{
			get
			{
				return setting;
			}
			set
			{
				setting = value;
			}
		}

		private ScreenCapturerSetting setting;

		// build-in camera, used to render the screenshots
		private Camera screenCaptureCamera;
		// camera exists in world, and the view of this camera can be seen by everyone
		// This mechanism also can provide the observer role to play the VR meeting
		private Camera spectatorCamera;
		/// <summary>
		/// Added to the spectator camera object and enabled only while the spectator camera is on.
		/// </summary>
		private CameraController spectatorCameraController;
		/// <summary>
		/// Holds the VRMeetingMirror added to the spectator camera; it is enabled only while the
		/// spectator camera is on and the self avatar is not hidden.
		/// </summary>
		private VRAvatar.VRAvatarRenderingFullBodyObject forcedRenderingFullAvatarHelper;

		//for name of screenshot
		private static string ScreenshotFolder = "Screenshots";
		private static string ExtensionFileName = ".png";

		/// <summary>
		/// Makes CaptureCameraScreen ignore further presses until the coroutine finishes.
		/// </summary>
		private bool isCapturing = false;

		/// <summary>
		/// Kept across toggles, so turning the spectator camera back on restores the chosen hide
		/// state.
		/// </summary>
		private bool isHideSelfAvatar = false;
		/// <summary>
		/// True while this player's spectator pose is being broadcast; the show key sets it, and
		/// the hide key, turning the spectator camera off and OnDisable clear it.
		/// </summary>
		private bool isShowCameraVisToOthers = false;

		// Set in Update(), to control to show/hide spectator camera visualization prefab
		private Vector3 prevCameraPosition;
		private Quaternion prevCameraRotation;
		/// <summary>
		/// One visualization per remote sender id, created on its first show message and removed on
		/// hide, when that player leaves, or all at once when this player leaves the room.
		/// </summary>
		private Dictionary<string, GameObject> otherSpectatorCameraVisualizationDict = new Dictionary<string, GameObject>();

		private void Awake()
		{
			// Both cameras are created before any event handler or Update can use them, and
			// VRMeetingDebugManager.instance must already exist at this point.
			CreateCapturerCamera();
			CreateSpectatorCamera();
		}

		private void OnEnable()
		{
			// Register event
			EventBus.StartListeningEvent<Events.SpectatorCamera.OtherPlayerShowSpectatorCameraEvent>(OnOtherPlayerShowSpectatorCamera);
			EventBus.StartListeningEvent<Events.SpectatorCamera.OtherPlayerHideSpectatorCameraEvent>(OnOtherPlayerHideSpectatorCamera);
			EventBus.StartListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			EventBus.StartListeningEvent<Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoom);
			EventBus.StartListeningEvent<Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			EventBus.StartListeningEvent<Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
			EventBus.StartListeningEvent<Events.SpectatorCamera.ToggleOnOffSpectatorCameraEvent>(OnToggleOnOffSpectatorCameraEvent);
		}

		private void OnDisable()
		{
			// Unregister event
			EventBus.StopListeningEvent<Events.SpectatorCamera.OtherPlayerShowSpectatorCameraEvent>(OnOtherPlayerShowSpectatorCamera);
			EventBus.StopListeningEvent<Events.SpectatorCamera.OtherPlayerHideSpectatorCameraEvent>(OnOtherPlayerHideSpectatorCamera);
			EventBus.StopListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			EventBus.StopListeningEvent<Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoom);
			EventBus.StopListeningEvent<Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			EventBus.StopListeningEvent<Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
			EventBus.StopListeningEvent<Events.SpectatorCamera.ToggleOnOffSpectatorCameraEvent>(OnToggleOnOffSpectatorCameraEvent);

			// Tells others to drop this player's camera visualization, since no more pose updates
			// will be sent once the component is disabled.
			if(isShowCameraVisToOthers)
			{
				isShowCameraVisToOthers = false;
				HideSpectatorCameraToOthers();
			}
		}

		private void Update()
		{
			if(setting == null){
				return;
			}
			// SCF feature Key Code Events
			if (Input.GetKeyDown(setting.ToggleSpectatorCameraKey)){
				ToggleOnOffSpectaterCamera();
			}

			// Screen capture function
			if(setting.EnableScreenCapturer && Input.GetKeyDown(setting.ScreenCapturerKey)){
				CaptureCameraScreen();
			}

			// Show self spectator camera visualization to other players
			if(Input.GetKeyDown(setting.ShowSpectatorCameraVisKey))
			{
				// Showing is allowed only while the spectator camera is on; hiding, below, is
				// always allowed.
				if(setting.UsingSpectatorCamera)
				{
					isShowCameraVisToOthers = true;
					ShowSpectatorCameraToOthers();
				}
			}

			if(Input.GetKeyDown(setting.HideSpectatorCameraVisKey))
			{
				isShowCameraVisToOthers = false;
				HideSpectatorCameraToOthers();
			}

			// SCF move spectator camera to HMD transform
			if (Input.GetKeyDown(setting.SetSpectatorCameraTransformToHmdKey)
			&& setting.UsingSpectatorCamera
			&& CommonComponent.VRSystem.instance != null
			&& CommonComponent.VRSystem.instance.HmdManager != null
			&& CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj != null
			)
			{
				// Copies the headset pose onto the spectator camera, and the null checks above
				// leave the key without effect when no HMD head object exists.
				Transform headTransform = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
				spectatorCamera.transform.position = headTransform.position;
				spectatorCamera.transform.rotation = headTransform.rotation;
			}

			// SCF hide/show self avatar function
			if (Input.GetKeyDown(setting.HideSelfAvatarKey) && setting.UsingSpectatorCamera){
				// Hiding culls every mesh of the self avatar and disables the full-body helper
				// together, and showing reverses both; nothing changes without a self avatar.
				VRMeetingAvatar avatar = VRMeetingAvatarManager.instance.SelfAvatar;
				if(avatar != null && avatar.avatarController != null){
					isHideSelfAvatar = !isHideSelfAvatar;
					avatar.avatarController.IsForceCullingAllMeshes = isHideSelfAvatar;
					forcedRenderingFullAvatarHelper.enabled = !isHideSelfAvatar;
				}
			}

			// Observe spectator camera position or rotation
			Vector3 curPos = spectatorCamera.transform.position;
			Quaternion curRot = spectatorCamera.transform.rotation;

			if(isShowCameraVisToOthers)
			{
				// Sends only on frames where the spectator camera moved or turned since the
				// previous frame; the previous pose is stored every frame, even while not
				// broadcasting.
				if(curPos != prevCameraPosition || curRot != prevCameraRotation)
				{
					ShowSpectatorCameraToOthers();
				}
			}

			prevCameraPosition = spectatorCamera.transform.position;
			prevCameraRotation = spectatorCamera.transform.rotation;
		}


		private void ToggleOnOffSpectaterCamera(){
			Debug.Log("[ScreenCapturer][ToggleOnOffSpectaterCamera][Enter]");
			// Everything else is derived from the flipped flag: camera, controller, helper, avatar
			// culling and the HMD spectator view, with the self-avatar hide state applied only
			// while the camera is on.
			setting.UsingSpectatorCamera = !setting.UsingSpectatorCamera;
			IsSpectatorCameraEnabled = setting.UsingSpectatorCamera;
			spectatorCamera.enabled = setting.UsingSpectatorCamera;
			spectatorCameraController.enabled = setting.UsingSpectatorCamera;
			forcedRenderingFullAvatarHelper.enabled = setting.UsingSpectatorCamera ? !isHideSelfAvatar : false;
			VRMeetingAvatar avatar = VRMeetingAvatarManager.instance.SelfAvatar;
			if(avatar != null && avatar.avatarController != null){
				avatar.avatarController.IsForceCullingAllMeshes = setting.UsingSpectatorCamera ? isHideSelfAvatar : false;
			}

			// Turning the spectator camera off also withdraws its visualization from other
			// players.
			if(isShowCameraVisToOthers && !setting.UsingSpectatorCamera)
			{
				isShowCameraVisToOthers = false;
				HideSpectatorCameraToOthers();
			}

			// Set spectator view active or not
			if(CommonComponent.VRSystem.instance != null && CommonComponent.VRSystem.instance.HmdManager != null){
				CommonComponent.VRSystem.instance.HmdManager.IsSpectatorViewActive = setting.UsingSpectatorCamera;
			}

			// Announces the new state on EventBus so listeners can react.
			EventBus.TriggerEvent(new Events.UI.SpectatorCameraActiveEvent(setting.UsingSpectatorCamera));
			Debug.Log("[ScreenCapturer][ToggleOnOffSpectaterCamera][Leave]");
		}

		private void ShowSpectatorCameraToOthers()
		{
			VRMeetingMultiplayerManager.instance.SendShowSpectatorCameraMessage(spectatorCamera.transform);
		}

		private void HideSpectatorCameraToOthers()
		{
			Debug.Log("[ScreenCapturer::HideSpectatorCameraToOthers]");
			VRMeetingMultiplayerManager.instance.SendHideSpectatorCameraMessage();
		}

		private void OnOtherPlayerJoinedRoom(Events.Multiplayer.OtherPlayerJoinedRoomEvent theEvent)
		{
			if(isShowCameraVisToOthers)
			{
				// Resends the current pose so a newcomer sees a camera that is already shown;
				// OnPlayerJoinedRoom does the same when this player joins.
				ShowSpectatorCameraToOthers();
			}
		}

		private void OnOtherPlayerLeftRoom(Events.Multiplayer.OtherPlayerLeftRoomEvent theEvent)
		{
			// Looks up the leaving player's profile id in the dictionary that show messages fill
			// by sender id.
			if(otherSpectatorCameraVisualizationDict.ContainsKey(theEvent.user.Profile.Id))
			{
				GameObject go = otherSpectatorCameraVisualizationDict[theEvent.user.Profile.Id];
				if(go != null)
				{
					Destroy(go);
				}

				otherSpectatorCameraVisualizationDict.Remove(theEvent.user.Profile.Id);
			}
		}

		private void OnPlayerJoinedRoom(Events.Multiplayer.PlayerJoinedRoomEvent theEvent)
		{
			if(isShowCameraVisToOthers)
			{
				ShowSpectatorCameraToOthers();
			}
		}

		private void OnPlayerLeftRoom(Events.Multiplayer.PlayerLeftRoomEvent theEvent)
		{
			// Leaving the room destroys every remote visualization and empties the dictionary.
			foreach(KeyValuePair<string, GameObject> kvp in otherSpectatorCameraVisualizationDict)
			{
				if(kvp.Value != null)
				{
					Destroy(kvp.Value);
				}
			}

			otherSpectatorCameraVisualizationDict.Clear();
		}

		private void OnOtherPlayerShowSpectatorCamera(Events.SpectatorCamera.OtherPlayerShowSpectatorCameraEvent theEvent)
		{
			// A repeat show message from a known sender only moves its object, and the first one
			// instantiates the prefab.
			if(otherSpectatorCameraVisualizationDict.ContainsKey(theEvent.senderId))
			{
				GameObject spectatorCameraVisObj = otherSpectatorCameraVisualizationDict[theEvent.senderId];

				spectatorCameraVisObj.transform.position = theEvent.cameraPosition;
				spectatorCameraVisObj.transform.rotation = theEvent.cameraRotation;
			}
			else
			{
				Debug.Log("[ScreenCapturer::OnOtherPlayerShowSpectatorCamera] Create camera vis for sender id: " + theEvent.senderId);

				GameObject spectatorCameraVisObj = Instantiate(VRMeetingDebugManager.instance.SpectatorCameraVisualizationPrefab);
				spectatorCameraVisObj.name = "SpectatorCameraVis-" + theEvent.senderId;
				spectatorCameraVisObj.transform.position = theEvent.cameraPosition;
				spectatorCameraVisObj.transform.rotation = theEvent.cameraRotation;

				otherSpectatorCameraVisualizationDict.Add(theEvent.senderId, spectatorCameraVisObj);
			}
		}

		private void OnOtherPlayerHideSpectatorCamera(Events.SpectatorCamera.OtherPlayerHideSpectatorCameraEvent theEvent)
		{
			Debug.Log("[ScreenCapturer::OnOtherPlayerHideSpectatorCamera] Sender id: " + theEvent.senderId);
			if(otherSpectatorCameraVisualizationDict.ContainsKey(theEvent.senderId))
			{
				GameObject go = otherSpectatorCameraVisualizationDict[theEvent.senderId];
				if(go != null)
				{
					Destroy(go);
				}

				otherSpectatorCameraVisualizationDict.Remove(theEvent.senderId);
			}
		}

		private void OnToggleOnOffSpectatorCameraEvent(Events.SpectatorCamera.ToggleOnOffSpectatorCameraEvent inEvent)
		{
			ToggleOnOffSpectaterCamera();
		}

		// Instantiate only
		private void CreateCapturerCamera(){
			// Parented with no further setup, because pose, field of view and target texture are
			// set for each capture in the coroutine.
			GameObject screenCaptureCameraObj = Instantiate(VRMeetingDebugManager.instance.ScreenCaptureCameraPrefab);
			screenCaptureCameraObj.transform.parent = this.transform;
			screenCaptureCamera = screenCaptureCameraObj.GetComponent<Camera>();
		}

		// Note: Instantiate prefab only
		private void CreateSpectatorCamera(){
			GameObject spectatorCameraObj = Instantiate(VRMeetingDebugManager.instance.SpectatorCameraPrefab);
			spectatorCameraObj.transform.parent = this.transform;
			spectatorCamera = spectatorCameraObj.GetComponent<Camera>();

			// Add helper component to spectator camera gameObject
			forcedRenderingFullAvatarHelper = spectatorCameraObj.AddComponent<VRMeetingMirror>();
			forcedRenderingFullAvatarHelper.enabled = false;

			spectatorCameraController = spectatorCameraObj.AddComponent<CameraController>();
			spectatorCameraController.enabled = false;

			// Hands the spectator camera to the debug manager so other code can reach it.
			VRMeetingDebugManager.instance.SpectatorCamera = spectatorCamera;
		}

		// Capture screen from defined camera by user
		private void CaptureCameraScreen(){
			if(isCapturing)
			{
				return;
			}

			// The name is screenshot_ plus the local date and time to the second, and the folder
			// path is relative to the process working directory.
			string curLocalTime = DateTime.Now.ToString("yyyyMMdd_HHmmss");
			string captureScreenName = "screenshot_" + curLocalTime;
			if (!Directory.Exists(ScreenshotFolder))
			{
				Directory.CreateDirectory(ScreenshotFolder);
			}

			Debug.Log("[ScreenCapturer] Capture screen at " + curLocalTime);
    		StartCoroutine(CaptureScreenshotCoroutine(captureScreenName));
		}

		private IEnumerator CaptureScreenshotCoroutine(string fileName){
			isCapturing = true;
			string finalName = fileName + ExtensionFileName;

			// Square render target and readback texture, each ScreenshotResolution on a side; only
			// the render target gets a 24-bit depth buffer.
			RenderTexture renderTexture = new RenderTexture(setting.ScreenshotResolution, setting.ScreenshotResolution, 24);
			renderTexture.name = "ScreenCapturer.renderTexture";
			Texture2D texture = new Texture2D(setting.ScreenshotResolution, setting.ScreenshotResolution, TextureFormat.RGB24, false);
			texture.name = "ScreenCapturer.texture2D";
			screenCaptureCamera.targetTexture = renderTexture;

			// Camera parameters Setup
			screenCaptureCamera.transform.position = setting.UsingSpectatorCamera ? spectatorCamera.transform.position : Camera.main.transform.position;
			screenCaptureCamera.transform.rotation = setting.UsingSpectatorCamera ? spectatorCamera.transform.rotation : Camera.main.transform.rotation;
			// The main camera's vertical field of view times its aspect ratio, for example 60
			// degrees at 16:9 gives about 106.7 degrees.
			screenCaptureCamera.fieldOfView = Camera.main.fieldOfView * Camera.main.aspect;

			// Render draws one frame into renderTexture at once; ReadPixels copies from whichever
			// render texture is active, so it must be made active first.
			screenCaptureCamera.Render();

			RenderTexture.active = renderTexture;
			texture.ReadPixels(new Rect(0, 0, setting.ScreenshotResolution, setting.ScreenshotResolution), 0, 0);
			// The camera target and the active render texture are both cleared before the textures
			// are destroyed.
			screenCaptureCamera.targetTexture = null;
			RenderTexture.active = null;
			byte[] bytes = texture.EncodeToPNG();
			Destroy(renderTexture);
			Destroy(texture);

			string screenshotPath = Path.Combine(ScreenshotFolder, finalName);
			File.WriteAllBytes(screenshotPath, bytes);
			while (true)
			{
				if (File.Exists(screenshotPath)){
					break;
				}

				yield return null;
			}

			isCapturing = false;
		}
	}
}
