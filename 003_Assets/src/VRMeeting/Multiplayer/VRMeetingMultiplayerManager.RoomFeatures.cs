using UnityEngine;
using CommonComponent;
using VRMeeting.Emoji;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.Draw3D;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.SpectatorCamera;
using VRMeeting.Events.VRPet;
using VRMeeting.ScreenCapture.NetworkView;

namespace VRMeeting.Multiplayer
{
    // Messages of the room features: shared web view and desktop, screen capture and spectator cameras,
    // lights, themes and music of the room, avatars, emojis and high fives, the pet, 360 images and the portal.
    // A target user id sends to that user only, else to all the others.
    public partial class VRMeetingMultiplayerManager
    {
        #region Shared web view and desktop
        /// <summary>
        /// The whole web view state goes in one message: id, URL, provider, live flag and play
        /// time. The receiving event gets the same values, with the sender first.
        /// </summary>
        public void SendShareWebViewMessage(string inWebviewId, string inUrl, string inContentProvider, bool inIsLive, float inPlayTime, string inTargetUserId = "")
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShareWebView, new VRMeetingMultiplayerShareWebViewMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inWebviewId, inUrl, inContentProvider, inIsLive, inPlayTime), inTargetUserId);
        }

        /// <summary>
        /// With no target argument, share and unshare of the desktop viewer always go out without
        /// choosing a user.
        /// </summary>
        public void SendShareDesktopViewerMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerDesktopViewerShareEvent, new VRMeetingMultiplayerDesktopViewerShareMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        public void SendUnShareDesktopViewerMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerDesktopViewerUnShareEvent, new VRMeetingMultiplayerDesktopViewerUnShareMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        /// <summary>
        /// The payload holds only the sender and the serial number, so receivers learn only who
        /// asked for the reload.
        /// </summary>
        public void SendRequestReloadBigScreenDataMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestReloadBigScreen, new VRMeetingMultiplayerRequestReloadBigScreenMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        // Clears on this device what a clear all message of another player clears.
        public void LocalClearAllMessage()
        {
            Debug.Log("[VRMeetingMultiplayerManager][LocalClearAllMessage]");
            // Only local events are raised and nothing is sent, so this call by itself does not
            // reach other players.
            EventBus.TriggerEvent(new ClearDraw3DDataEvent());
            EventBus.TriggerEvent(new ClearAllLocalAnnotationEvent());
            EventBus.TriggerEvent(new PDSForcedClearAllPublishContentWindowEvent());
        }
        #endregion

        #region Cameras
        public void SendTriggerScreenCaptureMessage(ScreenCaptureStatus inStatus, string targetPlayerId = "")
        {
            // A null status sends nothing and returns without any error to the caller.
            if (null == inStatus)
            {
                return;
            }
            // Position and rotation travel as separate floats. ToScreenCaptureStatus puts them
            // back in the same x, y, z order, so the field order here and there must stay matched.
            // This rotation has three components, unlike the four of the spectator camera.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerScreenCapture, new VRMeetingMultiplayerTriggerScreenCaptureMessage(GetLocalPlayerId(), GetSendMessageSerialNum(),
                inStatus.IsSpawned, inStatus.IsSelfieMode, inStatus.Position.x, inStatus.Position.y, inStatus.Position.z,
                inStatus.Rotation.x, inStatus.Rotation.y, inStatus.Rotation.z, inStatus.CountdownNumber, inStatus.IsBigFlashTriggerd), targetPlayerId);
        }

        /// <summary>
        /// Builds a new ScreenCaptureStatus for each received message from the flat fields. A field
        /// that is sent but not copied here keeps whatever a new ScreenCaptureStatus holds.
        /// </summary>
        private static ScreenCaptureStatus ToScreenCaptureStatus(VRMeetingMultiplayerTriggerScreenCaptureMessage inMessage)
        {
            ScreenCaptureStatus status = new ScreenCaptureStatus();
            status.IsSpawned = inMessage.isSpawned;
            status.IsSelfieMode = inMessage.isSelfieMode;
            status.Position = new Vector3(inMessage.posX, inMessage.posY, inMessage.posZ);
            status.Rotation = new Vector3(inMessage.rotX, inMessage.rotY, inMessage.rotZ);
            status.CountdownNumber = inMessage.countdownNumber;
            status.IsBigFlashTriggerd = inMessage.isBigFlashTriggerd;
            return status;
        }

        /// <summary>
        /// The transform is read once at call time. Later camera moves are not sent until this is
        /// called again. A null transform throws before anything is sent.
        /// </summary>
        public void SendShowSpectatorCameraMessage(Transform inCameraTransform)
        {
            Vector3 position = inCameraTransform.position;
            Quaternion rotation = inCameraTransform.rotation;
            // The rotation is sent as all four quaternion parts in x, y, z, w order. The receiving
            // case rebuilds the Quaternion from the same four fields.
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShowSpectatorCamera, new VRMeetingMultiplayerShowSpectatorCameraMessage(GetLocalPlayerId(), GetSendMessageSerialNum(),
                position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w));
        }

        public void SendHideSpectatorCameraMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHideSpectatorCamera, new VRMeetingMultiplayerHideSpectatorCameraMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }
        #endregion

        #region Room environment
        /// <summary>
        /// The animator id and value are strings, and they are passed unchanged into the light
        /// event on the other side.
        /// </summary>
        public void SendLightAnimChangeMessage(string inAnimatorId, string inAnimatorValue, string inTargetUserId = "")
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageLightAnimChange, new VRMeetingMultiplayerLightAnimChangeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAnimatorId, inAnimatorValue), inTargetUserId);
        }

        public void SendChangeRoomAppearanceMessage(bool inTurnOnAppearanceKey, string inTargetUserId = "")
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeRoomAppearanceEvent, new VRMeetingMultiplayerChangeRoomAppearanceMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inTurnOnAppearanceKey), inTargetUserId);
        }

        /// <summary>
        /// The target has no default here, so every caller must choose one. The host hour travels
        /// with the theme index.
        /// </summary>
        public void SendChangeEnvironmentThemeMessage(int inThemeIndex, int inHostHour, string inTargetUserId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeEnvironmentTheme, new VRMeetingMultiplayerChangeEnvironmentThemeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inThemeIndex, inHostHour), inTargetUserId);
        }

        /// <summary>
        /// normalTime is a float, passed unchanged to the music event. The target has no default.
        /// </summary>
        public void SendChangeThemeMusicMessage(int inThemeIndex, float inNormalTime, string inTargetUserId)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeThemeMusic, new VRMeetingMultiplayerChangeThemeMusicMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inThemeIndex, inNormalTime), inTargetUserId);
        }

        public void SendRequestToGetAltatroPortalDataMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestToGetViversePortalData, new VRMeetingMultiplayerRequestToGetPortalDataMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        /// <summary>
        /// The message carries no owner id of its own. Receivers get only senderPlayerId.
        /// </summary>
        public void SendVRPetChangeBallOwnerMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageVRPetChangeBallOwner, new VRMeetingMultiplayerVRPetChangeBallOwnerMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        /// <summary>
        /// The payload holds only the sender. The room perception object itself arrives under a
        /// separate id and goes to OnRoomPerceptionObjectMessage.
        /// </summary>
        public void SendRequestRoomPerceptionObjectMessage()
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestRoomPerceptionObject, new VRMeetingMultiplayerRequestRoomPerceptionObjectMessage(GetLocalPlayerId(), GetSendMessageSerialNum()));
        }

        /// <summary>
        /// A single flag selects show or hide. It reaches the event as isShow with the sender id.
        /// </summary>
        public void SendShowHideRoomPerceptionObjectMessage(bool inIsShow)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShowHideRoomPerceptionObject, new VRMeetingMultiplayerShowHideRoomPerceptionObjectMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inIsShow));
        }

        public void SendOwnerEnter360ImageMessage(string inGuid)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageOwnerEnter360ImageMode, new VRMeetingMultiplayerOwnerEnter360ImageModeMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inGuid));
        }
        #endregion

        #region Avatar, emoji and high five
        /// <summary>
        /// inIsDefaultAvatar is false unless given. Both the avatar id and the flag reach the
        /// event.
        /// </summary>
        public void SendActivateAvatarChangedMessage(int inAvatarId, bool inIsDefaultAvatar = false)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageActivateAvatarChanged, new VRMeetingMultiplayerActivateAvatarChangedMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAvatarId, inIsDefaultAvatar));
        }

        /// <summary>
        /// The flags and emoji types of both hands go in every message, so the caller must state
        /// both hands even when only one changed.
        /// </summary>
        public void SendUpdateEmojiStatusMessage(bool inIsRightHandSpawning, bool inIsLeftHandSpawning, EmojiType inRightHandEmojiType, EmojiType inLeftHandEmojiType, string targetPlayerId = "")
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUpdateEmojiStatus, new VRMeetingMultiplayerUpdateEmojiStatusMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inIsRightHandSpawning, inIsLeftHandSpawning, inRightHandEmojiType, inLeftHandEmojiType), targetPlayerId);
        }

        /// <summary>
        /// The average hand speed is sent as three floats and rebuilt into a Vector3 on receipt,
        /// together with the other hand side flag.
        /// </summary>
        public void SendCheckHighFiveSpeedMessage(string inTargetUserId, Vector3 inAvgHandSpeed, bool inOtherHandSide)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCheckHighFiveSpeed, new VRMeetingMultiplayerCheckHighFiveSpeedMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inAvgHandSpeed.x, inAvgHandSpeed.y, inAvgHandSpeed.z, inOtherHandSide), inTargetUserId);
        }

        /// <summary>
        /// The effect position and rotation are sent as seven floats, with the rotation in x, y, z,
        /// w order. The size is an int and passes unchanged.
        /// </summary>
        public void SendTriggerHighFiveMessage(string inTargetUserId, Vector3 inEffectPos, Quaternion inEffectRot, int inEffectSize)
        {
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerHighFive, new VRMeetingMultiplayerTriggerHighFiveMessage(GetLocalPlayerId(), GetSendMessageSerialNum(), inEffectPos.x, inEffectPos.y, inEffectPos.z, inEffectRot.x, inEffectRot.y, inEffectRot.z, inEffectRot.w, inEffectSize), inTargetUserId);
        }
        #endregion

        /// <summary>
        /// Only room feature ids are handled here. Other ids leave handled untouched.
        /// UnShareWebView is received here with only the web view id.
        /// </summary>
        partial void DispatchRoomFeatureMessage(MessageInfo message, ref bool handled)
        {
            switch ((VRMeetingMultiplayerMessageId)message.messageId)
            {
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShareWebView:
                    {
                        VRMeetingMultiplayerShareWebViewMessage m = SerializationHelper<VRMeetingMultiplayerShareWebViewMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerShareWebViewEvent(m.senderPlayerId, m.WebviewId, m.Url, m.ContentProvider, m.IsLive, m.PlayTime));
                        // A payload that fails to deserialize raises no event and reports the
                        // message as unhandled. Every case below works the same way.
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUnShareWebView:
                    {
                        VRMeetingMultiplayerUnShareWebViewMessage m = SerializationHelper<VRMeetingMultiplayerUnShareWebViewMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUnShareWebViewEvent(m.senderPlayerId, m.WebviewId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerScreenCapture:
                    {
                        VRMeetingMultiplayerTriggerScreenCaptureMessage m = SerializationHelper<VRMeetingMultiplayerTriggerScreenCaptureMessage>.DeserializeFromBytes(message.data);
                        // The flat fields are turned back into a ScreenCaptureStatus before the
                        // event is raised.
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerTriggerScreenCaptureEvent(m.senderPlayerId, ToScreenCaptureStatus(m)));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShowSpectatorCamera:
                    {
                        VRMeetingMultiplayerShowSpectatorCameraMessage m = SerializationHelper<VRMeetingMultiplayerShowSpectatorCameraMessage>.DeserializeFromBytes(message.data);
                        // The position and rotation are rebuilt from the flat fields in the order
                        // they were sent.
                        if (m != null) EventBus.TriggerEvent(new OtherPlayerShowSpectatorCameraEvent(m.senderPlayerId, new Vector3(m.posX, m.posY, m.posZ), new Quaternion(m.rotX, m.rotY, m.rotZ, m.rotW)));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHideSpectatorCamera:
                    {
                        VRMeetingMultiplayerHideSpectatorCameraMessage m = SerializationHelper<VRMeetingMultiplayerHideSpectatorCameraMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new OtherPlayerHideSpectatorCameraEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerDesktopViewerShareEvent:
                    {
                        VRMeetingMultiplayerDesktopViewerShareMessage m = SerializationHelper<VRMeetingMultiplayerDesktopViewerShareMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerDesktopViewerShareEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerDesktopViewerUnShareEvent:
                    {
                        VRMeetingMultiplayerDesktopViewerUnShareMessage m = SerializationHelper<VRMeetingMultiplayerDesktopViewerUnShareMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerDesktopViewerUnShareEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageLightAnimChange:
                    {
                        VRMeetingMultiplayerLightAnimChangeMessage m = SerializationHelper<VRMeetingMultiplayerLightAnimChangeMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerLightAnimChangeEvent(m.senderPlayerId, m.animatorId, m.animatorValue));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeRoomAppearanceEvent:
                    {
                        VRMeetingMultiplayerChangeRoomAppearanceMessage m = SerializationHelper<VRMeetingMultiplayerChangeRoomAppearanceMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeRoomAppearanceEvent(m.senderPlayerId, m.turnOnAppearanceKey));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeEnvironmentTheme:
                    {
                        VRMeetingMultiplayerChangeEnvironmentThemeMessage m = SerializationHelper<VRMeetingMultiplayerChangeEnvironmentThemeMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeEnvironmentThemeEvent(m.senderPlayerId, m.themeIndex, m.hostHour));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageChangeThemeMusic:
                    {
                        VRMeetingMultiplayerChangeThemeMusicMessage m = SerializationHelper<VRMeetingMultiplayerChangeThemeMusicMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerChangeThemeMusicEvent(m.senderPlayerId, m.themeIndex, m.normalTime));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageActivateAvatarChanged:
                    {
                        VRMeetingMultiplayerActivateAvatarChangedMessage m = SerializationHelper<VRMeetingMultiplayerActivateAvatarChangedMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerActivateAvatarChangedEvent(m.senderPlayerId, m.avatarId, m.isDefaultAvatar));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageVRPetChangeBallOwner:
                    {
                        VRMeetingMultiplayerVRPetChangeBallOwnerMessage m = SerializationHelper<VRMeetingMultiplayerVRPetChangeBallOwnerMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRPetChangeBallOwnerEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageOwnerEnter360ImageMode:
                    {
                        VRMeetingMultiplayerOwnerEnter360ImageModeMessage m = SerializationHelper<VRMeetingMultiplayerOwnerEnter360ImageModeMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerOwnerEnter360ImageModeEvent(m.senderPlayerId, m.guid));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestToGetViversePortalData:
                    {
                        VRMeetingMultiplayerRequestToGetPortalDataMessage m = SerializationHelper<VRMeetingMultiplayerRequestToGetPortalDataMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRequestToGetPortalDataEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageUpdateEmojiStatus:
                    {
                        VRMeetingMultiplayerUpdateEmojiStatusMessage m = SerializationHelper<VRMeetingMultiplayerUpdateEmojiStatusMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerUpdateEmojiStatusEvent(m.senderPlayerId, m.isRightHandSpawning, m.isLeftHandSpawning, m.rightHandEmojiType, m.leftHandEmojiType));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageCheckHighFiveSpeed:
                    {
                        VRMeetingMultiplayerCheckHighFiveSpeedMessage m = SerializationHelper<VRMeetingMultiplayerCheckHighFiveSpeedMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerCheckHighFiveSpeedEvent(m.senderPlayerId, new Vector3(m.speedX, m.speedY, m.speedZ), m.otherHandSide));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageTriggerHighFive:
                    {
                        VRMeetingMultiplayerTriggerHighFiveMessage m = SerializationHelper<VRMeetingMultiplayerTriggerHighFiveMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerTriggerHighFiveEvent(m.senderPlayerId, new Vector3(m.posX, m.posY, m.posZ), new Quaternion(m.rotX, m.rotY, m.rotZ, m.rotW), m.effectSize));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestReloadBigScreen:
                    {
                        VRMeetingMultiplayerRequestReloadBigScreenMessage m = SerializationHelper<VRMeetingMultiplayerRequestReloadBigScreenMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeetingMultiplayerRequestReloadBigScreenEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageClearAll:
                    {
                        VRMeetingMultiplayerClearAllMessage m = SerializationHelper<VRMeetingMultiplayerClearAllMessage>.DeserializeFromBytes(message.data);
                        // No field of the ClearAll payload is read. Deserializing it successfully
                        // is enough to run the local clear.
                        if (m != null) LocalClearAllMessage();
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRequestRoomPerceptionObject:
                    {
                        VRMeetingMultiplayerRequestRoomPerceptionObjectMessage m = SerializationHelper<VRMeetingMultiplayerRequestRoomPerceptionObjectMessage>.DeserializeFromBytes(message.data);
                        // The AR events are named with their full namespace, because
                        // VRMeeting.Events.AR is not among the usings.
                        if (m != null) EventBus.TriggerEvent(new VRMeeting.Events.AR.OtherPlayerRequestRoomObjectEvent(m.senderPlayerId));
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRoomPerceptionObject:
                    {
                        VRMeetingMultiplayerRoomPerceptionObjectMessage m = SerializationHelper<VRMeetingMultiplayerRoomPerceptionObjectMessage>.DeserializeFromBytes(message.data);
                        // This payload goes to OnRoomPerceptionObjectMessage instead of being
                        // turned into an event here.
                        if (m != null) OnRoomPerceptionObjectMessage(m);
                        handled = m != null;
                        break;
                    }
                case VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageShowHideRoomPerceptionObject:
                    {
                        VRMeetingMultiplayerShowHideRoomPerceptionObjectMessage m = SerializationHelper<VRMeetingMultiplayerShowHideRoomPerceptionObjectMessage>.DeserializeFromBytes(message.data);
                        if (m != null) EventBus.TriggerEvent(new VRMeeting.Events.AR.OtherPlayerShowHideRoomObjectEvent(m.senderPlayerId, m.isShow));
                        handled = m != null;
                        break;
                    }
            }
        }
    }
}
