/*
 * Hosts the viewer's notification area and answers retrieve requests from the event bus. For each
 * request it picks a prefab by goal and by whether the platform is a phone, instantiates it as the
 * first child of the item root, and replies with the new item's controller. It also moves the item
 * root up by the height of the control bar's tools or react panel while that panel is open,
 * starting from a default height that Start sets. Text follows the Language setting on enable and
 * on each change. Listeners are added in OnEnable and removed in OnDisable, so a disabled object
 * neither builds items nor answers requests.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Notification;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonNotificationController : MonoBehaviour
    {
        [SerializeField] private ViewerCommonNotificationView notificationView;
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Canvas uiCanvas;
        [SerializeField] private Transform notificationItemRootTrans;
        [SerializeField] private GameObject notificationGeneralItemPrefab;
        [SerializeField] private GameObject notificationVfbSessionButtonPrefab;
        [SerializeField] private GameObject notificationOmniCommonPrefab;
        [SerializeField] private GameObject notificationMobileVfbSessionButtonPrefab;
        [SerializeField] private GameObject notificationMobileOmniCommonPrefab;

        /// <summary>
        /// Baseline Y for the item root when no bar panel is open. Start sets it to 100 on phones
        /// and 130 elsewhere. Both panel handlers add to this value rather than to the current
        /// position, so each panel event recomputes the position from here.
        /// </summary>
        private float itemRootDefaultPosY = 130;

        /// <summary>
        /// Runs after the first OnEnable. On phones the view gets a 640 by 360 reference resolution
        /// and the root moves to 100 at once. On other platforms only the field is set, so the root
        /// stays where the scene placed it until a panel event arrives.
        /// </summary>
        void Start()
        {
            if (notificationView != null)
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    notificationView.SetTargetCavnasScaler(new Vector2(640, 360));
                    itemRootDefaultPosY = 100;
                    notificationView.SetItemRootRectTransPosY(itemRootDefaultPosY);
                }
                else
                {
                    itemRootDefaultPosY = 130;
                }
            }
        }

        private void OnEnable()
        {
            // Text is refreshed before subscribing because the listener is removed while disabled,
            // and a language change made during that time would otherwise be missed.
            OnLanguageChange();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<ViewerModeRetrieveNotificationMenuEvent>(OnViewerModeRetrieveNotificationMenuEvent);
            EventBus.StartListeningEvent<ViewerModeControlBarToolsPanelVisibleEvent>(OnViewerModeControlBarToolsPanelVisibleEvent);
            EventBus.StartListeningEvent<ViewerModeControlBarReactPanelVisibleEvent>(OnViewerModeControlBarReactPanelVisibleEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<ViewerModeRetrieveNotificationMenuEvent>(OnViewerModeRetrieveNotificationMenuEvent);
            EventBus.StopListeningEvent<ViewerModeControlBarToolsPanelVisibleEvent>(OnViewerModeControlBarToolsPanelVisibleEvent);
            EventBus.StopListeningEvent<ViewerModeControlBarReactPanelVisibleEvent>(OnViewerModeControlBarReactPanelVisibleEvent);
        }

        private void OnLanguageChange()
        {
            notificationView.OnLanguageChange();
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Changes to any other settings item are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                OnLanguageChange();
            }
        }

        /// <summary>
        /// Answers each retrieve request with exactly one return event. The event carries the new
        /// item's IParticipantInfoNotificationController, or null in several cases: the root or the
        /// chosen prefab is missing, the goal matches none of the three branches, or the new object
        /// lacks that component. Requesters must handle a null controller.
        /// </summary>
        private void OnViewerModeRetrieveNotificationMenuEvent(ViewerModeRetrieveNotificationMenuEvent theEvent)
        {
            IParticipantInfoNotificationController notificationController = null;
            if (notificationItemRootTrans != null)
            {
                // Unknown and OmniCommon select the same prefab pair, and SessionButton uses the
                // session-button pair. Each branch takes the mobile prefab only when the platform
                // is MobilePhone.
                if (theEvent.theGoal == ViewerNotificationGoalEnum.Unknown)
                {
                    GameObject generalPrefab = VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone
                        ? notificationMobileOmniCommonPrefab : notificationOmniCommonPrefab;

                    if (generalPrefab != null)
                    {
                        GameObject notification = GameObject.Instantiate(generalPrefab, notificationItemRootTrans);
                        // Making the new item the first sibling puts the newest notification ahead
                        // of earlier ones under the root.
                        notification.transform.SetAsFirstSibling();
                        notificationController = notification.GetComponent<IParticipantInfoNotificationController>();
                    }
                }
                else if (theEvent.theGoal == ViewerNotificationGoalEnum.SessionButton)
                {
                    GameObject sessionPrefab = VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone
                        ? notificationMobileVfbSessionButtonPrefab : notificationVfbSessionButtonPrefab;

                    if (sessionPrefab != null)
                    {
                        GameObject notification = GameObject.Instantiate(sessionPrefab, notificationItemRootTrans);
                        notification.transform.SetAsFirstSibling();
                        notificationController = notification.GetComponent<IParticipantInfoNotificationController>();
                    }
                }
                else if (theEvent.theGoal == ViewerNotificationGoalEnum.OmniCommon)
                {
                    GameObject omniCommonPrefab = VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone
                        ? notificationMobileOmniCommonPrefab : notificationOmniCommonPrefab;

                    if (omniCommonPrefab != null)
                    {
                        GameObject notification = GameObject.Instantiate(omniCommonPrefab, notificationItemRootTrans);
                        notification.transform.SetAsFirstSibling();
                        notificationController = notification.GetComponent<IParticipantInfoNotificationController>();
                    }
                }
            }
            else
            {
                Debug.LogError("[ViewerCommonNotificationController::OnViewerModeRetrieveNotificationMenuEvent] Unexpected case.");
            }

            // This is sent on the error path too, so whoever raised the retrieve event always gets
            // a reply.
            EventBus.TriggerEvent(new ViewerModeReturnNotificationMenuEvent(notificationController));
        }

        /// <summary>
        /// Sets the root to the default height, plus the panel's height while the panel is shown.
        /// On desktop, a default of 130 and a panel with sizeDelta.y of 80 give 130 + 80 + 20 =
        /// 230. On a phone, a default of 100 and the same panel give 100 + 80 + 0 = 180. When the
        /// panel is hidden or has no RectTransform, the root returns to the default.
        /// </summary>
        private void OnViewerModeControlBarToolsPanelVisibleEvent(ViewerModeControlBarToolsPanelVisibleEvent theEvent)
        {
            Debug.Log($"[ViewerCommonNotificationController::OnViewerModeControlBarToolsPanelVisibleEvent] isVisible:{theEvent.isVisible}");
            if (notificationView != null)
            {
                float posY = itemRootDefaultPosY;
                if (theEvent.isVisible && theEvent.panelRectTrans != null)
                {
                    // Off phones a 20-unit gap is added above the panel; phones get none.
                    float addY = VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ? 0 : 20;

                    posY += theEvent.panelRectTrans.sizeDelta.y + addY;
                }
                notificationView.SetItemRootRectTransPosY(posY);
            }
        }
        /// <summary>
        /// Uses the same calculation as the tools-panel handler and writes the same root position.
        /// Whichever panel event arrives last decides where the items sit, and hiding either panel
        /// resets the root to the default.
        /// </summary>
        private void OnViewerModeControlBarReactPanelVisibleEvent(ViewerModeControlBarReactPanelVisibleEvent theEvent)
        {
            Debug.Log($"[ViewerCommonNotificationController::OnViewerModeControlBarReactPanelVisibleEvent] isVisible:{theEvent.isVisible}");
            if (notificationView != null)
            {
                float posY = itemRootDefaultPosY;
                if (theEvent.isVisible && theEvent.panelRectTrans != null)
                {
                    float addY = VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ? 0 : 20;

                    posY += theEvent.panelRectTrans.sizeDelta.y + addY;
                }
                notificationView.SetItemRootRectTransPosY(posY);
            }
        }
        /// <summary>
        /// Toggles uiRoot to show or hide the whole notification UI; nothing happens when uiRoot is
        /// unassigned.
        /// </summary>
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }
        /// <summary>
        /// Reads uiRoot's own active flag, so it can return true while a parent is inactive.
        /// Returns false when uiRoot is unassigned.
        /// </summary>
        public bool IsUiVisible()
        {
            if (uiRoot != null)
            {
                return uiRoot.activeSelf;
            }
            return false;
        }

        /// <summary>
        /// Sets the camera the canvas uses for rendering; skipped when no canvas is assigned.
        /// </summary>
        public void SetCanvasRenderCamera(Camera theCamera)
        {
            if (uiCanvas != null)
            {
                uiCanvas.worldCamera = theCamera;
            }
        }

        /// <summary>
        /// Null-tolerant toggle that calls SetActive only when the object is not already in the
        /// requested state.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
