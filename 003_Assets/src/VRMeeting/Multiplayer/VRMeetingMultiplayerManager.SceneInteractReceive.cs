using CommonComponent;
using CommonComponent.Multiplayer;
using VRMeeting.Interact;
using VRMeeting.SpaceInteract;

namespace VRMeeting.Multiplayer
{
    // Receiving side of the scene interaction messages (custom scene buttons, reactions, time lines).
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// Every known id is deserialized into its own message type and forwarded as an event, with
        /// values passed on as received. Bytes that give null raise nothing and leave handled
        /// false. Ids not listed leave handled untouched.
        /// </summary>
        partial void DispatchSceneInteractMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractObjectExecuting:
                    {
                        VRMeetingMultiplayerInteractObjExecutingMessage m = SerializationHelper<VRMeetingMultiplayerInteractObjExecutingMessage>.DeserializeFromBytes(message.data);
                        // None of these events gets the sender id. Receivers see only the object,
                        // button, reaction or time line state, not who caused it.
                        if (m != null) EventBus.TriggerEvent(new SpaceInteractObjExecutingEvent(m.controllerId, m.playingTime));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractButtonClick:
                    {
                        VRMeetingMultiplayerInteractBtnClickMessage m = SerializationHelper<VRMeetingMultiplayerInteractBtnClickMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new SpaceInteractBtnClickEvent(m.buttonId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractButtonVisable:
                    {
                        VRMeetingMultiplayerInteractBtnVisableMessage m = SerializationHelper<VRMeetingMultiplayerInteractBtnVisableMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new SpaceInteractBtnVisableEvent(m.isVisable, m.buttonId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractReactionExecuting:
                    {
                        VRMeetingMultiplayerInteractReactionExecutingMessage m = SerializationHelper<VRMeetingMultiplayerInteractReactionExecutingMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new InteractReactionExecutingEvent(m.reactionId, m.playingTime));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractObjectActivaing:
                    {
                        VRMeetingMultiplayerInteractObjectActivatingMessage m = SerializationHelper<VRMeetingMultiplayerInteractObjectActivatingMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new InteractObjectActivatingEvent(m.objectId, m.isActive));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTimeLineEvtExecuting:
                    {
                        VRMeetingMultiplayerTimeLineEvtExecutingMessage m = SerializationHelper<VRMeetingMultiplayerTimeLineEvtExecutingMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new TimeLineEvtExecutingEvent(m.timeLineId, m.evtIndex, m.evtTime));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageInteractButtonTrigger:
                    {
                        VRMeetingMultiplayerInteractButtonTriggerMessage m = SerializationHelper<VRMeetingMultiplayerInteractButtonTriggerMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new InteractButtonTriggerEvent(m.buttonId));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
