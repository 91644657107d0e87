/*
 * Defines two binary sync messages for a networked object, one holding its id and transform and
 * one that also holds a velocity, plus a MonoBehaviour that sends and receives the second kind
 * over the unreliable multiplayer channel. Each message writes its fields as keyed entries through
 * the MultiplayerSyncMessagePacker base. On unpack, overridden per-type handlers that check the
 * same keys fill the fields back in. The manager keeps a dictionary of registered objects, each
 * with a getter and a setter callback. While the local player is in a room, it polls every getter
 * on a fixed interval, broadcasts the bytes to the other players, and routes each incoming message
 * to the setter registered under the decoded object id.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;

namespace CommonComponent.Multiplayer
{
    /// <summary>
    /// Transform sync message for object
    /// </summary>
    [System.Serializable]
    public class MultiplayerSyncObjectTransformMessage : MultiplayerSyncMessagePacker
    {
        /// <summary>
        /// Written under key szObjId and restored only by StringDataProcess; on the receiving
        /// manager this id selects which registered setter gets the message.
        /// </summary>
        public string objectId;
        public TransformData objectTransformData;

        public MultiplayerSyncObjectTransformMessage()
        {
            // Allocates the transform holder so TransformDataProcess has an instance to copy
            // decoded data into when this message is used as an unpack target.
            this.objectTransformData = new TransformData();
        }

        public MultiplayerSyncObjectTransformMessage(string objectId, TransformData objectTransformData)
        {
            this.objectId = objectId;
            this.objectTransformData = objectTransformData;
        }

        /// <summary>
        /// Pack message info to byte array data
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public byte[] PackDataToBytes(MultiplayerSyncObjectTransformMessage message = null)
        {
            // With no argument the message packs its own fields; passing another instance packs
            // that one instead, while StartPack, EndPack and GetPackedData still run on this
            // object.
            MultiplayerSyncObjectTransformMessage messageData = (message == null) ? this : message;
            //set the version first
            SetBasePackVersion(1);
            //Pack the Data as version1
            SyncPackOption options = new SyncPackOption();
            options.bAddTimestamp = true;
            // Entries are written in the order id then transform, each with its own key, so the
            // handlers on the unpack side match them by key.
            BinaryWriter pakcer = StartPack(null);

            // A failure while packing is only logged; EndPack and GetPackedData still run, so the
            // caller gets whatever was written before the exception instead of an error.
            try
            {
                PackString(messageData.objectId, eSyncPacketKey.szObjId, pakcer);

                PackTransformData(messageData.objectTransformData, eSyncPacketKey.tdGeneric, pakcer);
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncObjectTransformMessage:PackDataV1() failed!! " + ex.StackTrace.ToString());
            }
            EndPack();
            return GetPackedData();
        }

        /// <summary>
        /// Unpack byte array data to message
        /// </summary>
        /// <param name="btArray">pack data as byte from method "PackDataToBytes"</param>
        public void UnPackBytesData(byte[] btArray)
        {
            // The base parser does the reading; fields change only through the StringDataProcess
            // and TransformDataProcess overrides below, so keys other than szObjId and tdGeneric
            // leave them untouched, and fields absent from the data keep their previous values.
            StartUnPack(btArray);
        }

        public override void StringDataProcess(eSyncPacketKey eKey, string szData)
        {
            // Other string keys are ignored without a warning, unlike unknown transform keys.
            if (eKey == eSyncPacketKey.szObjId)
            {
                this.objectId = szData;
            }
        }

        public override void TransformDataProcess(eSyncPacketKey eKey, TransformData tdData)
        {
            if (eKey == eSyncPacketKey.tdGeneric)
            {
                // The field is not reassigned; the decoded data goes through CopyTransform into
                // the instance the constructor created.
                CopyTransform(this.objectTransformData, tdData);
                return;
            }
            else
            {
                Debug.LogWarning("MultiplayerSyncObjectTransformMessage:TransformDataProcess, Unkonw ekey:" + eKey.ToString());
            }
        }

        /// <summary>
        /// Rotation and custom entries are not part of this message, so these handlers discard
        /// whatever the base reports.
        /// </summary>
        public override void Vector3Process(eSyncPacketKey eKey, Vector3 v3Data)
        {
            //pack objId and transform only
        }

        public override void QuaternionProcess(eSyncPacketKey eKey, Quaternion qtData)
        {
            //pack objId and transform only
        }

        public override void ConvertCustomData(MultiplayerAvatarCustomDataKey szKey, byte[] btArray)
        {
            //pack objId and transform only
        }
    }


    /// <summary>
    /// Transform and velocity sync message for object
    /// </summary>
    [System.Serializable]
    public class MultiplayerSyncObjectTransformAndVelocityMessage : MultiplayerSyncMessagePacker
    {
        public string objectId;
        public TransformData objectTransformData;
        /// <summary>
        /// Packed after the transform under key v3Vec and restored by Vector3Process; on the
        /// receiving manager it arrives with the transform in the one object passed to
        /// setDataCallback.
        /// </summary>
        public Vector3 objectVelocity;

        public MultiplayerSyncObjectTransformAndVelocityMessage()
        {
            this.objectTransformData = new TransformData();
        }

        public MultiplayerSyncObjectTransformAndVelocityMessage(string objectId, TransformData objectTransformData, Vector3 objectVelocity)
        {
            this.objectId = objectId;
            this.objectTransformData = objectTransformData;
            this.objectVelocity = objectVelocity;
        }

        /// <summary>
        /// Pack message info to byte array data
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public byte[] PackDataToBytes(MultiplayerSyncObjectTransformAndVelocityMessage message = null)
        {
            // Null packs this instance's own fields, as in the transform-only message.
            MultiplayerSyncObjectTransformAndVelocityMessage messageData = (message == null) ? this : message;
            //set the version first
            SetBasePackVersion(1);
            //Pack the Data as version1
            SyncPackOption options = new SyncPackOption();
            options.bAddTimestamp = true;
            // Order in the packet is id, transform, velocity, each keyed; the version set by
            // SetBasePackVersion(1) is applied before StartPack begins.
            BinaryWriter pakcer = StartPack(null);

            // As in the transform-only message, an exception here is logged and a partial packet
            // is still returned.
            try
            {
                PackString(messageData.objectId, eSyncPacketKey.szObjId, pakcer);

                PackTransformData(messageData.objectTransformData, eSyncPacketKey.tdGeneric, pakcer);

                PackVector3(messageData.objectVelocity, eSyncPacketKey.v3Vec, pakcer);
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncObjectTransformAndVelocityMessage:PackDataV1() failed!! " + ex.StackTrace.ToString());
            }
            EndPack();
            return GetPackedData();
        }

        /// <summary>
        /// Unpack byte array data to message
        /// </summary>
        /// <param name="btArray">pack data as byte from method "PackDataToBytes"</param>
        public void UnPackBytesData(byte[] btArray)
        {
            // Only szObjId, tdGeneric and v3Vec change fields; any other transform or Vector3 key
            // is logged as a warning and dropped.
            StartUnPack(btArray);
        }

        public override void StringDataProcess(eSyncPacketKey eKey, string szData)
        {
            if (eKey == eSyncPacketKey.szObjId)
            {
                this.objectId = szData;
            }
        }

        public override void TransformDataProcess(eSyncPacketKey eKey, TransformData tdData)
        {
            if (eKey == eSyncPacketKey.tdGeneric)
            {
                CopyTransform(this.objectTransformData, tdData);
                return;
            }
            else
            {
                Debug.LogWarning("MultiplayerSyncObjectTransformAndVelocityMessage:TransformDataProcess, Unkonw ekey:" + eKey.ToString());
            }
        }

        public override void Vector3Process(eSyncPacketKey eKey, Vector3 v3Data)
        {
            // Vector3 is a struct, so the velocity is stored by value; any other Vector3 key only
            // logs a warning.
            if (eKey == eSyncPacketKey.v3Vec)
            {
                this.objectVelocity = v3Data;
            }
            else
            {
                Debug.LogWarning("MultiplayerSyncObjectTransformAndVelocityMessage:Vector3Process, Unkonw ekey:" + eKey.ToString());
            }
        }

        public override void QuaternionProcess(eSyncPacketKey eKey, Quaternion qtData)
        {
            //pack objId, velocity and transform only
        }

        public override void ConvertCustomData(MultiplayerAvatarCustomDataKey szKey, byte[] btArray)
        {
            //pack objId, velocity and transform only
        }
    }

    /// <summary>
    /// The sync data manager for object
    /// </summary>
    public class MultiplayerObjectDataSyncManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between rounds of the send loop, shared by every registered object; the default
        /// 0.05 gives about 20 broadcasts per second for each object.
        /// </summary>
        public float sendInterval = 0.05f;

        /// <summary>
        /// Holds the send loop's enumerator so StopGetAndSendCoroutine can stop it; it is replaced
        /// on each StartGetAndSendCoroutine call.
        /// </summary>
        IEnumerator getAndSendCoroutine;

        /// <summary>
        /// Per-object registration entry: the id it is keyed by, the getter the send loop polls and
        /// the setter that incoming messages for that id are routed to.
        /// </summary>
        protected class RegisteredObjectData
        {
            public string objectId;

            public string targetPlayerId;

            public float sendInterval;

            // In: None
            // Out: data (byte array, in object sub-class format see each object manager for detail)
            public System.Func<byte[]> getDataCallback;

            // In: data (MultiplayerSyncObjectTransformAndVelocityMessage)
            // Out: None
            public System.Action<MultiplayerSyncObjectTransformAndVelocityMessage> setDataCallback;
        }

        /// <summary>
        /// Keyed by objectId; the first registration for an id wins and later ones are ignored
        /// until it is unregistered.
        /// </summary>
        protected Dictionary<string, RegisteredObjectData> registeredObjectDataDictionary = new Dictionary<string, RegisteredObjectData>();

        /// <summary>
        /// One instance is reused to decode every incoming message, so setDataCallback receives the
        /// same object each time and it is overwritten by the next message; a setter that needs
        /// values later has to copy them.
        /// </summary>
        private MultiplayerSyncObjectTransformAndVelocityMessage recvSyncObjectTransformMessage = new MultiplayerSyncObjectTransformAndVelocityMessage();

        #region singleton
        private static MultiplayerObjectDataSyncManager syncDataMgr;
        /// <summary>
        /// Searches the scene on first access and caches the result; Unity's overloaded bool check
        /// also treats a destroyed instance as missing, so it searches again then. It returns null,
        /// after a warning, when no active instance exists.
        /// </summary>
        public static MultiplayerObjectDataSyncManager instance
        {
            get
            {
                if (!syncDataMgr)
                {
                    syncDataMgr = FindObjectOfType(typeof(MultiplayerObjectDataSyncManager)) as MultiplayerObjectDataSyncManager;

                    if (!syncDataMgr)
                    {
                        UnityEngine.Debug.LogWarning("[MultiplayerObjectDataSyncManager] There need to be one active MultiplayerObjectDataSyncManager script on a GameObject in your scene.");
                    }
                }

                return syncDataMgr;
            }
        }
        #endregion

        #region Unity Method
        /// <summary>
        /// Start of CommonComponent MultiplayerObjectDataSyncManager script
        /// </summary>
        void Start()
        {
            // Only room events are subscribed here; message listening and the send loop wait until
            // a PlayerJoinedRoomEvent arrives.
            RegisterMultiplayerRoomEvent();
        }

        /// <summary>
        /// OnDestroy of CommonComponent MultiplayerObjectDataSyncManager script
        /// </summary>
        void OnDestroy()
        {
            // Undoes the event subscription, the message processor and the coroutine so none of
            // them refers to the destroyed component.
            UnregisterMultiplayerRoomEvent();
            StopListeningMultiplayerMessage();

            StopGetAndSendCoroutine();
        }

        #endregion

        #region Multiplayer Event
        private void RegisterMultiplayerRoomEvent()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoom);
        }

        private void UnregisterMultiplayerRoomEvent()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerLeftRoomEvent>(OnPlayerLeftRoom);
        }

        #endregion

        #region Multiplayer Method
        protected void StartListeningMultiplayerMessage()
        {
            // Without a VRMeetingMultiplayerManager nothing is registered, and incoming object
            // messages are missed until this runs again on the next room join.
            if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance)
            {
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.RegisterUnreliableMultiplayerMessageProcessor(ReceivedMultiplayerMessageCallback);
            }
        }

        protected void StopListeningMultiplayerMessage()
        {
            if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance)
            {
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.UnregisterUnreliableMultiplayerMessageProcessor(ReceivedMultiplayerMessageCallback);
            }
        }
        #endregion

        #region Multiplayer Room Event
        /// <summary>
        /// Joining a room enables both directions: incoming messages are routed to setters and the
        /// loop starts sending getter data.
        /// </summary>
        public void OnPlayerJoinedRoom(VRMeeting.Events.Multiplayer.PlayerJoinedRoomEvent eventArg)
        {
            StartListeningMultiplayerMessage();
            StartGetAndSendCoroutine();
        }

        /// <summary>
        /// Leaving stops both, but registrations stay in the dictionary, so objects resume syncing
        /// on the next join without registering again.
        /// </summary>
        public void OnPlayerLeftRoom(VRMeeting.Events.Multiplayer.PlayerLeftRoomEvent eventArg)
        {
            StopListeningMultiplayerMessage();
            StopGetAndSendCoroutine();
        }

        #endregion

        /// <summary>
        /// Call this method to register an object for multiplayer data sync
        /// </summary>
        /// <param name="objectId">object id</param>
        /// <param name="setDataCallback">
        /// function to set sync data
        /// In: data (MultiplayerSyncObjectTransformAndVelocityMessage)
        /// Out: None
        /// </param>
        /// <param name="getDataCallback">
        /// function to get local sync data to send to others
        /// In: None
        /// Out: data (byte array, in object sub-class format see each object manager for detail)
        /// </param>
        /// <param name="targetPlayerId">target player id</param>
        /// <param name="sendInterval">data sending interval in seconds</param>
        public void RegisterObject(string objectId, System.Func<byte[]> getDataCallback, System.Action<MultiplayerSyncObjectTransformAndVelocityMessage> setDataCallback, string targetPlayerId = "", float sendInterval = -1.0f)
        {
            Debug.Log("[MultiplayerObjectDataSyncManager][RegisterObject] Register object " + objectId);

            RegisteredObjectData registeredObjectData = new RegisteredObjectData();
            registeredObjectData.objectId = objectId;
            registeredObjectData.getDataCallback = getDataCallback;
            registeredObjectData.setDataCallback = setDataCallback;
            registeredObjectData.targetPlayerId = targetPlayerId;
            registeredObjectData.sendInterval = sendInterval;

            // A duplicate id logs and returns, keeping the existing callbacks; UnregisterObject
            // must run first to replace them. A new id is picked up by the send loop on its next
            // round.
            if (registeredObjectDataDictionary.ContainsKey(objectId))
            {
                Debug.Log("[MultiplayerObjectDataSyncManager][RegisterObject] Already registered for the objectId: " + objectId);
                return;
            }

            registeredObjectDataDictionary.Add(objectId, registeredObjectData);
        }

        /// <summary>
        /// Call this method to unregister object for multiplayer data sync
        /// </summary>
        /// <param name="objectId">object id</param>
        public void UnregisterObject(string objectId)
        {
            Debug.Log("[MultiplayerObjectDataSyncManager][UnregisterObject] Unregister object " + objectId);

            // Unknown ids are ignored. Changing a Dictionary during foreach throws
            // InvalidOperationException, so this must not be called from a getDataCallback while
            // the send loop is enumerating.
            if (registeredObjectDataDictionary.ContainsKey(objectId))
            {
                registeredObjectDataDictionary.Remove(objectId);
            }
        }

        /// <summary>
        /// Call this method to clear all registered object
        /// </summary>
        public void ClearAllRegisteredObjects()
        {
            // Removes every entry without stopping the send loop or listening, which keep running
            // over an empty dictionary.
            registeredObjectDataDictionary.Clear();
        }

        /// <summary>
        /// Call this method to start object data getting and sending coroutine
        /// </summary>
        public void StartGetAndSendCoroutine()
        {
            // Each call starts a new loop, and the field keeps only the newest enumerator.
            getAndSendCoroutine = GetAndSendObjectData();
            StartCoroutine(getAndSendCoroutine);
        }

        /// <summary>
        /// Call this method to stop object data getting and sending coroutine
        /// </summary>
        public void StopGetAndSendCoroutine()
        {
            // Does nothing if no loop was ever started; the field is not cleared afterwards.
            if (this.getAndSendCoroutine != null)
            {
                StopCoroutine(this.getAndSendCoroutine);
            }
        }

        #region multiplayer message register callback
        private void ReceivedMultiplayerMessageCallback(MessageInfo message)
        {
            // Only ObjectTransformAndVelocity messages are handled, and each one is decoded as
            // MultiplayerSyncObjectTransformAndVelocityMessage, so getDataCallback buffers must be
            // in that format for receivers to read them. Messages for ids not registered locally
            // are decoded and then dropped.
            if (message.messageId == (uint)VRMeeting.Events.Multiplayer.SyncMessageID.ObjectTransformAndVelocity)
            {
                recvSyncObjectTransformMessage.UnPackBytesData(message.data);
                if (registeredObjectDataDictionary.ContainsKey(recvSyncObjectTransformMessage.objectId))
                {
                    registeredObjectDataDictionary[recvSyncObjectTransformMessage.objectId].setDataCallback(recvSyncObjectTransformMessage);
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs until stopped. Each round asks every registered object for its bytes, broadcasts
        /// each non-null result to the other players, then waits sendInterval seconds. If the
        /// multiplayer manager is missing, nothing is sent, but the loop keeps waiting.
        /// </summary>
        IEnumerator GetAndSendObjectData()
        {
            while (true)
            {
                foreach (KeyValuePair<string, RegisteredObjectData> entry in registeredObjectDataDictionary)
                {
                    if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance != null)
                    {
                        // The getter runs inside the foreach over the dictionary, so it must not
                        // register or unregister objects.
                        byte[] buffer = entry.Value.getDataCallback();

                        if (buffer != null)
                        {
                            // Addressed to NetworkTargets.OTHERS and sent unreliably, so a lost
                            // packet is simply followed by the next round's newer data.
                            MessageInfo message = new MessageInfo(NetworkTargets.OTHERS, (int)VRMeeting.Events.Multiplayer.SyncMessageID.ObjectTransformAndVelocity, buffer, "", -1);
                            VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendMessageUnreliable(message);
                        }
                    }
                }

                yield return new WaitForSeconds(sendInterval);
            }
        }

        /// <summary>
        /// Call this method to force sending data for an object
        /// </summary>
        /// <param name="objectId">object id</param>
        public void ForceSendObjectTransformData(string objectId)
        {
            // Unlike the loop, this sends one object immediately and reports an unknown id as an
            // error; it needs no running coroutine, only the multiplayer manager.
            if (!registeredObjectDataDictionary.ContainsKey(objectId))
            {
                Debug.LogError("[MultiplayerObjectDataSyncManager][ForceSendObjectTransformData] Object " + objectId + " not existing in dictionary. Ignore.");
                return;
            }

            if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance != null)
            {
                byte[] buffer = registeredObjectDataDictionary[objectId].getDataCallback();

                if (buffer != null)
                {
                    MessageInfo message = new MessageInfo(NetworkTargets.OTHERS, (int)VRMeeting.Events.Multiplayer.SyncMessageID.ObjectTransformAndVelocity, buffer, "", -1);
                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendMessageUnreliable(message);
                }
            }

        }
    }

    /// <summary>
    /// Option bag for StartPack; the object messages above pass null, while the player transform
    /// message passes one with bAddTimestamp set.
    /// </summary>
    public class SyncPackOption
    {
        /// <summary>
        /// Tell Data Packer if include timestamp while PackData
        /// </summary>
        public bool bAddTimestamp { get; set; }
    }

}
