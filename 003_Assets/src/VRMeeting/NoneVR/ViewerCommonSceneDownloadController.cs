/*
 * Supplies a shared progress UI to any requester on the event bus. The first retrieve request
 * builds the UI from a prefab under the view's spawn root, and later requests reuse it. Each
 * request's interrupt callback is stored, and the reply carries the request's instance id and the
 * controller. The MenuController overrides are empty, so no menu model or view is set up here.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonSceneDownloadController : MenuController
    {
        [SerializeField] private ViewerCommonSceneDownloadView sceneDownloadView;

        [SerializeField] private GameObject progressUiPrefab;

        /// <summary>
        /// Created on the first request and then shared by all later ones. It stays null if
        /// creation fails, so the next request tries again.
        /// </summary>
        private ViewerProgressUiController progressUiController;
        private Action currentInteruptCallback;

        protected override void SetMenuView(MenuView view)
        {
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ViewerModeRetrieveProgressUiEvent>(OnViewerModeRetrieveProgressUiEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ViewerModeRetrieveProgressUiEvent>(OnViewerModeRetrieveProgressUiEvent);
        }

        void Start()
        {

        }

        /// <summary>
        /// Returns null without instantiating when the prefab is unassigned. It also returns null
        /// when the new object has no ViewerProgressUiController. The spawn root is requested with
        /// the Unknown orientation.
        /// </summary>
        private ViewerProgressUiController GenerateProgressUi()
        {
            ViewerProgressUiController uiController = null;
            if (progressUiPrefab == null)
            {
                Debug.LogError($"[{nameof(ViewerCommonSceneDownloadController)}::{nameof(GenerateProgressUi)}] Prefab is null.");
                return uiController;
            }

            Transform spawnTrans = sceneDownloadView.GetUiSpawnRoot(ViewerModeUiOrientation.Unknown);
            if (spawnTrans == null)
            {
                Debug.LogError($"[{nameof(ViewerCommonSceneDownloadController)}::{nameof(GenerateProgressUi)}] Target trans is null.");
            }

            GameObject createdUi = GameObject.Instantiate(progressUiPrefab, spawnTrans);
            if (createdUi != null)
            {
                uiController = createdUi.GetComponent<ViewerProgressUiController>();
            }
            return uiController;
        }

        private void OnViewerModeRetrieveProgressUiEvent(ViewerModeRetrieveProgressUiEvent theEvent)
        {
            Debug.Log($"[{nameof(ViewerCommonSceneDownloadController)}::{nameof(OnViewerModeRetrieveProgressUiEvent)}]");

            if (progressUiController == null)
            {
                progressUiController = GenerateProgressUi();
            }

            // Each request replaces the stored callback, so only the most recent requester's
            // callback is held.
            currentInteruptCallback = theEvent.interuptCallback;
            // Echoes requestInstanceId so a requester can match the reply to its own request. The
            // controller in the reply may be null.
            EventBus.TriggerEvent(new ViewerModeReturnProgressUiEvent(theEvent.requestInstanceId, progressUiController));
        }
    }
}
