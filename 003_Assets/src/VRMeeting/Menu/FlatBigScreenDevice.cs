/*
 * Keeps a flat-mode control menu and a big-screen web browser pinned to the shared web-view screen
 * root and in step with web-view sharing events. OnEnable fetches the root, creates the control
 * menu and subscribes to four events, and OnDisable undoes the same in reverse. Update then copies
 * the root's pose and scale every frame. The browser is created lazily on the first
 * WebViewActiveEvent and reused after that. Every handler that changes the presenter goes through
 * the control menu, and an empty id clears the presenter.
 */
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.WebView;
using VRMeeting.Menu;
using VRMeeting.Events.Multiplayer;
using CommonComponent;
using VRMeeting.Util;

namespace VRMeeting.Menu
{
	public class FlatBigScreenDevice : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so the most recently awakened instance is the one returned.
		/// </summary>
		public static FlatBigScreenDevice Instance { get { return instance; } }
		private static FlatBigScreenDevice instance;

		[SerializeField] private Transform flatBigScreenMenuRoot;
		ExtraScreenControlMenuController screenControlMenuController;
		BigScreenWebBrowserController bigScreenWebBrowserController;

		GameObject rootObj;

		private Vector3 bigscreenRootOffset = Vector3.zero;

		void Awake()
		{
			instance = this;

			// Added to the root's world position as-is, not rotated with the root: a root at (1,
			// 2, 3) puts this object at (1.055, 2, 3.1) whatever the root's rotation.
			bigscreenRootOffset = new Vector3(0.055f, 0f, 0.1f);
		}

		private void Update()
		{
			// Until OnEnable has fetched a root, or if the manager returned none, the object is
			// left where it is.
			if(rootObj == null)
			{
				return;
			}

			transform.position = rootObj.transform.position + bigscreenRootOffset;
			transform.rotation = rootObj.transform.rotation;
			// The root's world scale is written into this object's local scale.
			transform.localScale = rootObj.transform.lossyScale; // 以防玩家在平面模式下移動scene縮放平面
		}

		void OnEnable()
		{
			// Requires BigScreensManager.instance to exist when this component is enabled.
			rootObj = BigScreensManager.instance.GetWebViewScreenRoot();
			CreateExtraScreenControlMenu();
			EventBus.StartListeningEvent<WebViewActiveEvent>(OnWebViewActive);
			EventBus.StartListeningEvent<VRMeetingMultiplayerShareWebViewEvent>(OnReceiveShareWebView);
			EventBus.StartListeningEvent<VRMeetingMultiplayerUnShareWebViewEvent>(OnReceiveUnShareWebView);
			EventBus.StartListeningEvent<WebViewSharedBySelfEvent>(OnShareWebViewBySelf);
		}

		void OnDisable()
		{
			// Listeners are removed before the menu is destroyed, so no handler runs against a
			// destroyed control menu.
			EventBus.StopListeningEvent<WebViewActiveEvent>(OnWebViewActive);
			EventBus.StopListeningEvent<VRMeetingMultiplayerShareWebViewEvent>(OnReceiveShareWebView);
			EventBus.StopListeningEvent<VRMeetingMultiplayerUnShareWebViewEvent>(OnReceiveUnShareWebView);
			EventBus.StopListeningEvent<WebViewSharedBySelfEvent>(OnShareWebViewBySelf);
			DestroyExtraScreenControlMenu();
		}

		void CreateExtraScreenControlMenu()
		{
			GameObject extraScreenControlMenuObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.extraScreenControlMenuPrefab);
			// worldPositionStays false makes the prefab's own local position, rotation and scale
			// apply relative to flatBigScreenMenuRoot.
			extraScreenControlMenuObj.transform.SetParent(flatBigScreenMenuRoot, worldPositionStays: false);
			screenControlMenuController = extraScreenControlMenuObj.GetComponent<ExtraScreenControlMenuController>();
		}

		void DestroyExtraScreenControlMenu()
		{
			if (null != screenControlMenuController)
			{
				Destroy(screenControlMenuController.gameObject);
				// Cleared so a second disable without a new enable destroys nothing.
				screenControlMenuController = null;

			}
		}

		void OnReceiveShareWebView(VRMeetingMultiplayerShareWebViewEvent eventArg)
		{
			screenControlMenuController.SetPresenterId(eventArg.senderPlayerId, "");
		}

		void OnReceiveUnShareWebView(VRMeetingMultiplayerUnShareWebViewEvent eventArg)
		{
			screenControlMenuController.SetPresenterId(string.Empty, "");
		}

		void OnWebViewActive(WebViewActiveEvent eventArg)
		{
			// Only the first event's webviewId is passed to the browser; later events reuse that
			// browser and change only its visibility and URL.
			if (null == bigScreenWebBrowserController)
				CreateBigScreenWebBrowser(eventArg);

			bigScreenWebBrowserController.gameObject.SetActive(eventArg.isEnabled);

			// Checked after SetActive because the browser also counts as inactive when this
			// object's hierarchy is inactive, and the URL is then not applied.
			if (bigScreenWebBrowserController.isActiveAndEnabled)
			{
				if (!string.IsNullOrEmpty(eventArg.url))
				{
					bigScreenWebBrowserController.SetUrl(eventArg.url);
				}
			}

			if (false == eventArg.isEnabled)
			{
				// Turning the web view off also clears the presenter.
				screenControlMenuController.SetPresenterId(string.Empty, "");
			}
		}

		void OnShareWebViewBySelf(WebViewSharedBySelfEvent theEvent)
		{
			var id = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
			screenControlMenuController.SetPresenterId(id, "");
		}

		void CreateBigScreenWebBrowser(WebViewActiveEvent eventArg)
		{
			GameObject bigScreenwebBrowserControllerObj = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.bigScreenWebBrowserPrefab, flatBigScreenMenuRoot, false);
			bigScreenWebBrowserController = bigScreenwebBrowserControllerObj.GetComponent<BigScreenWebBrowserController>();
			if (null == bigScreenWebBrowserController)
			{
				Debug.LogError("CreateBigScreenWebBrowser failed. bigScreenWebBrowserController is null.");
				return;
			}

			bigScreenWebBrowserController.SetWebViewId(eventArg.webviewId);
		}
	}
}
