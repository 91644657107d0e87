/*
 * Keeps at most one map room information panel and keeps it in step with portal events. While
 * enabled it listens for four events. A create request spawns a fresh panel from the prefab at the
 * requested pose, a close-panel or close-portal event hides the current panel, and an agenda
 * refresh reloads its data. It subscribes in OnEnable and unsubscribes in OnDisable with matching
 * callbacks, so a disabled object does not react to these events.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.Events;
using VRMeeting.AltatroHomeUI.Events;

namespace VRMeeting.Altatro.Portal
{
    // control map room information panel
    public class AltatroPortalEnterVersionDevice : MonoBehaviour
    {
        /// <summary>
        /// Uniform scale factor for spawned panels; for example, 0.5 makes each axis half the size
        /// of the prefab.
        /// </summary>
        [SerializeField]
        private float scaleMul = 1f;
        [SerializeField]
        private GameObject panelGO;

        /// <summary>
        /// The panel created most recently; it stays null until the first create event that carries
        /// portals.
        /// </summary>
        private AltatroPortalRoomInfoPanel panel;

        private void OnEnable()
        {
            EventBus.StartListeningEvent(new Callback<CreateAltatroPortalRoomInfoPanelEvent>(OnCreateAltatroPortalRoomInfoPanelEvent));
            EventBus.StartListeningEvent(new Callback<AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent));
            EventBus.StartListeningEvent(new Callback<CloseAltatroPortalRoomInfoPanelEvent>(OnCloseAltatroPortalRoomInfoEvent));
            EventBus.StartListeningEvent(new Callback<AltatroRefershAgendaEvent>(OnAltatroRefershAgendaEvent));
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent(new Callback<CreateAltatroPortalRoomInfoPanelEvent>(OnCreateAltatroPortalRoomInfoPanelEvent));
            EventBus.StopListeningEvent(new Callback<AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent));
            EventBus.StopListeningEvent(new Callback<CloseAltatroPortalRoomInfoPanelEvent>(OnCloseAltatroPortalRoomInfoEvent));
            EventBus.StopListeningEvent(new Callback<AltatroRefershAgendaEvent>(OnAltatroRefershAgendaEvent));
        }

        private void OnAltatroRefershAgendaEvent(AltatroRefershAgendaEvent theEvent)
        {
            if (panel != null)
            {
                panel.ReloadData();
            }
        }

        private void OnCloseAltatroPortalRoomInfoEvent(CloseAltatroPortalRoomInfoPanelEvent theEvent)
        {
            if (panel != null)
            {
                // Hiding keeps the panel instance, so a later agenda refresh can still reload it.
                panel.HidePanel();
            }
        }

        private void OnAltatroCloseSuperAppPortalEvent(AltatroCloseSuperAppPortalEvent theEvent)
        {
            // Closing the super-app portal hides the panel in the same way as an explicit close
            // request.
            if (panel != null)
            {
                panel.HidePanel();
            }
        }

        public void OnCreateAltatroPortalRoomInfoPanelEvent(CreateAltatroPortalRoomInfoPanelEvent theEvent)
        {
            // A null or empty portal list is ignored and leaves any existing panel untouched.
            if (theEvent.portals != null && theEvent.portals.Count != 0)
            {
                if (panel != null)
                {
                    // The previous panel is destroyed before the new one is made, so only one
                    // panel is tracked at a time.
                    Destroy(panel.gameObject);
                }
                AltatroPortalRoomInfoPanel tempPanel = Instantiate(panelGO).GetComponent<AltatroPortalRoomInfoPanel>();
                if (null != tempPanel)
                {
                    tempPanel.transform.position = theEvent.pos;
                    tempPanel.transform.rotation = theEvent.rot;
                    tempPanel.transform.localScale = Vector3.one * scaleMul;
                    // Pose and scale are applied before the room data is handed to the panel, and
                    // only then is the new panel stored.
                    tempPanel.SetRoomInformation(theEvent.portals);
                    panel = tempPanel;
                }
                else
                {
                    Debug.LogError("[AltatroPortalEnterVersionDevice][OnCreateAltatroPortalRoomInfoPanelEvent] tempPanel is null");
                }
            }
        }
    }
}
