/*
 * Attaches a hand-tracking rotate bar to focused PDS UIs and to floating UIs, but only on headsets
 * that support hand tracking. Headset support is checked once in Awake, and OnEnable and OnDisable
 * subscribe to or unsubscribe from the focus and floating-UI events based on that result. Each
 * handler instantiates the rotate bar prefab, initializes its controller against the UI's
 * transform, and hands it to the UI's status bar or control bar. A transform-keyed map stops a
 * second bar being made for the same UI. Only bars for floating UIs are destroyed again, when
 * those UIs are disabled.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.HandTracking;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.FloatingUi;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.VWIFI;

namespace VRMeeting.PDS
{
	public class PDSStackUiHandTrackingHelper : MonoBehaviour
	{
		/// <summary>
		/// Cached in Awake, so OnEnable and OnDisable always agree on whether the subscriptions
		/// exist.
		/// </summary>
		private bool isPlatformSupportsHandTracking;

		/// <summary>
		/// Shared by the focus path and the floating-UI path, so a transform already registered by
		/// either path is skipped by both.
		/// </summary>
		private Dictionary<Transform, PDSStackUiHandTrackingController> handTrackingControllerMap = new Dictionary<Transform, PDSStackUiHandTrackingController>();

		private void Awake()
		{
			isPlatformSupportsHandTracking = IsPlatformSupportsHandTracking();
		}

		private void OnEnable()
		{
			if (!isPlatformSupportsHandTracking)
			{
				return;
			}

			EventBus.StartListeningEvent<PDSSetFocusUiEvent>(OnPDSSetFocusUiEvent);
			EventBus.StartListeningEvent<PDSFloatingUiEnableEvent>(OnFloatingUiEnable);
			EventBus.StartListeningEvent<PDSFloatingUiDisableEvent>(OnFloatingUiDisable);
		}

		private void OnDisable()
		{
			if (!isPlatformSupportsHandTracking)
			{
				return;
			}

			EventBus.StopListeningEvent<PDSSetFocusUiEvent>(OnPDSSetFocusUiEvent);
			EventBus.StopListeningEvent<PDSFloatingUiEnableEvent>(OnFloatingUiEnable);
			EventBus.StopListeningEvent<PDSFloatingUiDisableEvent>(OnFloatingUiDisable);
		}

		/// <summary>
		/// UIs with no target or no status bar are ignored.
		/// </summary>
		private void OnPDSSetFocusUiEvent(PDSSetFocusUiEvent inEvent)
		{
			if (inEvent.targetUiObj == null)
			{
				return;
			}

			var statusBar = inEvent.targetUiObj.StatusBar;
			if (statusBar == null)
			{
				return;
			}

			Transform uiTransform = inEvent.targetUiObj.transform;

			if (handTrackingControllerMap.ContainsKey(uiTransform))
			{
				return;
			}

			var rotateBarObj = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiRotateBarTemplate);
			var handTrackingController = rotateBarObj.GetComponent<PDSStackUiHandTrackingController>();
			// If the prefab lacks the controller, an error is logged and nothing is registered for
			// this UI.
			if (handTrackingController == null)
			{
				Debug.LogError("[PDSStackUiHandTrackingHelper::OnPDSSetFocusUiEvent] PDSStackUiHandTrackingController not found on rotateBarObj");
				return;
			}

			// Defaults used for UI types not named below: the warning is shown and the tutorial id
			// is empty.
			bool showFocusModeWarning = true;
			string tutorialIndentifier = "";

			if (inEvent.targetUiObj is PDSPanelWebBrowserController)
			{
				tutorialIndentifier = "WEB_BROWSER_PANEL_TUTORIAL";
			}
			else if (inEvent.targetUiObj is PDSContentWindowWhiteboardController)
			{
				// Whiteboards are the only focused type that turns off the focus-mode warning.
				showFocusModeWarning = false;
				tutorialIndentifier = "WHITEBOARD_WINDOW_TUTORIAL";
			}
			else if (inEvent.targetUiObj is PDSContentWindowPicMenuController ||
					inEvent.targetUiObj is PDSContentWindowPdfMenuController ||
					inEvent.targetUiObj is PDSContentWindowWebPageMenuController)
			{
				tutorialIndentifier = "INNER_CONTENT_TUTORIAL";
			}

			handTrackingController.Initialize(uiTransform, showFocusModeWarning, tutorialIndentifier);
			// The drag permission is copied from the status bar once, at creation time.
			handTrackingController.AllowDrag = statusBar.GetAllowDrag();
			statusBar.SetupHandTrackingController(handTrackingController);
			// Registering comes last, so an early return above leaves no map entry behind.
			handTrackingControllerMap.Add(uiTransform, handTrackingController);
		}

		/// <summary>
		/// Floating UIs always get no focus-mode warning and an empty tutorial id.
		/// </summary>
		private void OnFloatingUiEnable(PDSFloatingUiEnableEvent inEvent)
		{
			if (inEvent.targetFloatingUi == null)
			{
				return;
			}

			PDSFloatingUiBaseController targetFloatingUi = inEvent.targetFloatingUi;
			if (targetFloatingUi.ControlBar == null)
			{
				return;
			}

			if (handTrackingControllerMap.ContainsKey(targetFloatingUi.transform))
			{
				return;
			}

			PDSFloatingUiControlBarBaseController controlBar = targetFloatingUi.ControlBar;
			PDSStackUiHandTrackingController handTrackingController = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiRotateBarTemplate).GetComponent<PDSStackUiHandTrackingController>();

			bool showFocusModeWarning = false;
			string tutorialIndentifier = "";

			handTrackingController.Initialize(targetFloatingUi.transform, showFocusModeWarning, tutorialIndentifier);
			controlBar.SetupHandTrackingController(handTrackingController);
			handTrackingControllerMap.Add(targetFloatingUi.transform, handTrackingController);
		}

		/// <summary>
		/// Removes the bar made in OnFloatingUiEnable. A UI with no ControlBar or no map entry is
		/// left untouched.
		/// </summary>
		private void OnFloatingUiDisable(PDSFloatingUiDisableEvent inEvent)
		{
			if (inEvent.targetFloatingUi == null)
			{
				return;
			}

			PDSFloatingUiBaseController targetFloatingUi = inEvent.targetFloatingUi;
			if (targetFloatingUi.ControlBar == null)
			{
				return;
			}

			if (!handTrackingControllerMap.ContainsKey(targetFloatingUi.transform))
			{
				return;
			}

			// Looks up the bar before removing the entry, because the lookup needs the key to
			// still be present.
			UnityEngine.Object.Destroy(handTrackingControllerMap[targetFloatingUi.transform].gameObject);
			handTrackingControllerMap.Remove(targetFloatingUi.transform);
		}

		/// <summary>
		/// True only for the three headset values listed below.
		/// </summary>
		private bool IsPlatformSupportsHandTracking()
		{
			return VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise ||
					VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 ||
					VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra;
		}
	}
}
