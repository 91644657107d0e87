/*
 * Shows and hides a world-space button by moving its local Y between a saved value and a far-off
 * constant, and keeps that visibility in step across players. Other code names the button with
 * SetId and saves its resting height with SetDefaultY before any show or hide. Visibility changes
 * arrive either as SpaceInteractBtnVisableEvent on the event bus or through direct ShowButton and
 * HideButton calls. When multiplayer is on and another player joins, the master client sends that
 * player this button's current visibility.
 */
using UnityEngine;
using common = CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Bus message that tells the button whose id matches to show or hide.
    /// </summary>
    public class SpaceInteractBtnVisableEvent
    {
        public readonly bool isVisable;
        public readonly string id;

        public SpaceInteractBtnVisableEvent(bool bVisable, string Id)
        {
            this.isVisable = bVisable;
            this.id = Id;
        }
    }

    public class SpaceInteractBtnController : MonoBehaviour
    {
        public bool isHideDefault;
        public bool isInteractedMultiPlayer;

        protected string id = "";
        public string Id
        {
            get { return this.id; }
        }

        private float defaultY;
        /// <summary>
        /// Parking the button at Y 9999 moves it out of view without deactivating it, so its bus
        /// listeners stay registered.
        /// </summary>
        private float hideY = 9999f;

        private void OnEnable()
        {
            // Enabling and disabling also announce focus gain and loss under the object's name.
            common.EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            common.EventBus.StartListeningEvent<SpaceInteractBtnVisableEvent>(OnSpaceInteractBtnVisableEvent);
            common.EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
        }

        private void OnDisable()
        {
            common.EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            common.EventBus.StopListeningEvent<SpaceInteractBtnVisableEvent>(OnSpaceInteractBtnVisableEvent);
            common.EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
        }

        private void OnSpaceInteractBtnVisableEvent(SpaceInteractBtnVisableEvent evt)
        {
            // Ids are compared exactly, so a button never given an id matches only events with an
            // empty id.
            if(evt.id == this.id)
            {
                Debug.Log("[SpaceInteractBtnController]:[SpaceInteractBtnVisableEvent]: id: " + this.id + " " + evt.isVisable.ToString());
                if(evt.isVisable == true)
                {
                    ShowButton();
                }
                else
                {
                    HideButton();
                }
            }
        }

        private void OnOtherPlayerJoinedRoomEvent(OtherPlayerJoinedRoomEvent evt)
        {
            if(this.isInteractedMultiPlayer == false)
            {
                return;
            }

            // Only the master client answers, so the joining player gets one report per button
            // rather than one from every player.
            if (common.NetworkManager.instance.IsMasterClient() == true)
            {
                Debug.Log("[SpaceInteractBtnController]:[OnOtherPlayerJoinedRoomEvent]: master client: button: " + this.id + " " + IsVisable().ToString());
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendInteractBtnVisableMessage(evt.userId, this.id, IsVisable());
            }
        }

        public void SetId(string Id)
        {
            Debug.Log("[SpaceInteractBtnController]:[SetId]: " + Id);
            this.id = Id;
        }

        /// <summary>
        /// Must run before ShowButton, or defaultY is still 0 and showing puts the button at Y 0.
        /// With isHideDefault set, the button starts hidden.
        /// </summary>
        public void SetDefaultY()
        {
            defaultY = this.transform.localPosition.y;
            if(isHideDefault == true)
            {
                this.transform.localPosition = new Vector3(this.transform.localPosition.x, hideY, this.transform.localPosition.z);
            }
        }

        public void ShowButton()
        {
            Debug.Log("[SpaceInteractBtnController]:[ShowButton]");
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, defaultY, this.transform.localPosition.z);
        }

        public void HideButton()
        {
            Debug.Log("[SpaceInteractBtnController]:[HideButton]");
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, hideY, this.transform.localPosition.z);
        }

        public bool IsVisable()
        {
            // The exact float comparison holds because HideButton writes hideY itself. Any other Y
            // counts as visible.
            if (this.transform.localPosition.y == hideY)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
