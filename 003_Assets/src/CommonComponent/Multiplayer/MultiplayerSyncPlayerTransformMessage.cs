/*
 * Packs a player's avatar pose for sync: camera rig, head and hand transforms, plus an optional
 * dictionary of extra avatar values, and rebuilds the same fields from received bytes. Packing
 * writes a message-type byte and the player id, then keyed transform entries. Each custom value
 * follows, routed by its key to a Vector3, a Quaternion, a bool byte or an IPackObject payload.
 * Unpacking goes through the base parser, whose per-type handlers copy transforms into the
 * existing fields and add custom values to a dictionary created on first use.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
namespace CommonComponent.Multiplayer
{
    [System.Serializable]
    public class MultiplayerSyncPlayerTransformMessage : MultiplayerSyncMessagePacker
    {
        /// <summary>
        /// Cast to a byte and handed to SetBasePackVersion before every pack.
        /// </summary>
        protected static readonly short _PacketVersion = 1;
        public string playerId;
        /// <summary>
        /// Initialized here so TransformDataProcess has instances to copy into when the
        /// parameterless or id-only constructor is used.
        /// </summary>
        public TransformData cameraRigTransformData = new TransformData();
		public TransformData headTransformData = new TransformData();
		public TransformData rightHandTransformData = new TransformData();
		public TransformData leftHandTransformData = new TransformData();

        /// <summary>
        /// Null until supplied or until the first custom value is decoded; the key decides how each
        /// value is packed, so a value must have the type PackCustomData or PackCustomObject casts
        /// it to.
        /// </summary>
        public Dictionary<MultiplayerAvatarCustomDataKey, object> customTransformData;

        public MultiplayerSyncPlayerTransformMessage(string playerId)
        {
            this.playerId = playerId;
        }

        public MultiplayerSyncPlayerTransformMessage(string playerId, TransformData cameraRigTransformData,
            TransformData headTransformData, TransformData rightHandTransformData, TransformData leftHandTransformData,
            Dictionary<MultiplayerAvatarCustomDataKey, object> customTransformData = null)
        {
            this.playerId = playerId;
            this.cameraRigTransformData = cameraRigTransformData;
            this.headTransformData = headTransformData;
            this.rightHandTransformData = rightHandTransformData;
            this.leftHandTransformData = leftHandTransformData;
            // Transform arguments passed as null are skipped by PackDataToBytes.
            this.customTransformData = customTransformData;
        }

        public MultiplayerSyncPlayerTransformMessage()
        {

        }

        /// <summary>
        /// Pack message info to byte array data
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public byte[] PackDataToBytes(MultiplayerSyncPlayerTransformMessage message = null)
        {
            MultiplayerSyncPlayerTransformMessage messageData = (message == null) ? this : message;

            //set the version first
			SetBasePackVersion((byte)_PacketVersion);

			//Pack the Data as version1
			SyncPackOption options = new SyncPackOption();
			options.bAddTimestamp = true;
			BinaryWriter pakcer = StartPack(options);

			try
			{
				// The type byte and the player id are written directly with BinaryWriter, ahead of
				// the keyed entries; BinaryWriter.Write(string) stores the id with a length
				// prefix.
				pakcer.Write((byte)MultiplayerSyncMessageType.PlayerTransform);

				//pack player id first.
				pakcer.Write(messageData.playerId);

				if (messageData.cameraRigTransformData != null)
				{
					this.PackTransformData(messageData.cameraRigTransformData, eSyncPacketKey.tdCameraRig, pakcer);
				}

				if (messageData.headTransformData != null)
				{
					this.PackTransformData(messageData.headTransformData, eSyncPacketKey.tdHead, pakcer);
				}

				// In non-VR mode both hand transforms are left out of the packet.
				if (messageData.rightHandTransformData != null && !CommonComponent.VRSystem.instance.IsNonVRMode)
				{
					this.PackTransformData(messageData.rightHandTransformData, eSyncPacketKey.tdRightHand, pakcer);
				}

				if (messageData.leftHandTransformData != null && !CommonComponent.VRSystem.instance.IsNonVRMode)
				{
					this.PackTransformData(messageData.leftHandTransformData, eSyncPacketKey.tdLeftHand, pakcer);
				}

                // Each entry becomes its own keyed record; a value of the wrong type throws
                // InvalidCastException, which the catch below logs, and the packet keeps only what
                // was written before it.
                if (messageData.customTransformData != null)
                {
                    this.PackCustomData(messageData.customTransformData, pakcer);
                }
            }

            catch (System.Exception ex)
			{
				UnityEngine.Debug.Log("MultiplayerSyncPlayerTransformMessage:PackDataToBytes() failed!! " + ex.StackTrace.ToString());
			}

			EndPack();

			return GetPackedData();

        }

        protected bool PackCustomData(Dictionary<MultiplayerAvatarCustomDataKey, object> CustomData, BinaryWriter bwPacker)
        {
            // Elbows go as Vector3 under v3Left and v3Right, and head local rotation as a
            // Quaternion under qtRotate; every other key falls to PackCustomObject.
            foreach (var tData in CustomData)
            {
                if (tData.Key.Equals(MultiplayerAvatarCustomDataKey.LeftElbow))
                {
                    PackVector3((Vector3)tData.Value, eSyncPacketKey.v3Left, bwPacker);
                }
                else if (tData.Key.Equals(MultiplayerAvatarCustomDataKey.RightElbow))
                {
                    PackVector3((Vector3)tData.Value, eSyncPacketKey.v3Right, bwPacker);
                }
                else if (tData.Key.Equals(MultiplayerAvatarCustomDataKey.HeadLocalRotation))
                {
                    PackQuaternion((Quaternion)tData.Value, eSyncPacketKey.qtRotate, bwPacker);
                }
                else
                {
                    PackCustomObject(tData.Key, tData.Value, bwPacker);
                }
            }
            // Returns true whenever the loop finishes, since failures surface as exceptions.
            return true;
        }

        protected void PackCustomObject(MultiplayerAvatarCustomDataKey szKey, object exObj, BinaryWriter bwPacker)
        {

            //IPackObject
            if (szKey.Equals(MultiplayerAvatarCustomDataKey.Generic) || szKey.Equals(MultiplayerAvatarCustomDataKey.LeftHandPose) || szKey.Equals(MultiplayerAvatarCustomDataKey.RightHandPose) ||
                szKey.Equals(MultiplayerAvatarCustomDataKey.FullBodyBone))
            {
                Type exObjType = exObj.GetType();
                // The interface is looked up by its name; an object without IPackObject is logged
                // and skipped, and the rest of the packet is still written.
                if (exObjType.GetInterface("IPackObject") != null)
                {
                    byte[] btGeneric = ((IPackObject)exObj).PackData();
                    // The key is cast to a byte and stored with the payload, so ConvertCustomData
                    // on the receiving side sees the same enum value.
                    this.PackCustomBytes((byte)szKey, btGeneric, bwPacker);
                }

                else
                {
                    UnityEngine.Debug.LogErrorFormat("MultiplayerSyncPlayerTransformMessage:PackCustomObject, Object {0} doesn't implement PackData methods", exObjType.ToString());
                }
                return;
            }

            //bool
            else if (szKey.Equals(MultiplayerAvatarCustomDataKey.ControlWayWasd) || szKey.Equals(MultiplayerAvatarCustomDataKey.ForcedIdle) || szKey.Equals(MultiplayerAvatarCustomDataKey.ForcedLeftHandIdle) || szKey.Equals(MultiplayerAvatarCustomDataKey.ForcedRightHandIdle))
            {
                // BitConverter.GetBytes(bool) yields one byte, 1 for true and 0 for false, which
                // ConvertCustomData reads back with BinaryReader.ReadBoolean.
                byte[] btBoolValue = BitConverter.GetBytes((bool)exObj);
                this.PackCustomBytes((byte)szKey, btBoolValue, bwPacker);
                return;
            }

            else
            {
                // Keys outside both groups are logged and not packed; a null value makes GetType
                // throw, which PackDataToBytes catches.
                Type exObjType = exObj.GetType();
                UnityEngine.Debug.LogErrorFormat("MultiplayerSyncPlayerTransformMessage:PackCustomObject, can't recognize Object {0}", exObjType.ToString());
            }
        }


		/// <summary>
		/// Unpack byte array data to message
		/// </summary>
		/// <param name="btArray">pack data as byte from method "PackDataToBytes"</param>
		public void UnPackBytesData(byte[] btArray)
		{
			// Transforms are copied into the existing instances, and custom values are added to
			// customTransformData through AddCustomObject.
			StartUnPack(btArray);
		}

		public override void TransformDataProcess(eSyncPacketKey eKey, TransformData tdData)
		{
			// Unknown transform keys fall to default and are ignored silently, unlike unknown
			// Vector3 or Quaternion keys.
			switch (eKey)
			{
				case eSyncPacketKey.tdCameraRig:
					CopyTransform(this.cameraRigTransformData, tdData);
					break;
				case eSyncPacketKey.tdHead:
					CopyTransform(this.headTransformData, tdData);
					break;
				case eSyncPacketKey.tdRightHand:
					CopyTransform(this.rightHandTransformData, tdData);
					break;
				case eSyncPacketKey.tdLeftHand:
					CopyTransform(this.leftHandTransformData, tdData);
					break;
				default:
					break;
			}
		}

		public override void StringDataProcess(eSyncPacketKey eKey, string szData)
		{
			if (eKey == eSyncPacketKey.szPlayerId)
			{
				//playerId
				this.playerId = szData;
			}
		}

		public override void Vector3Process(eSyncPacketKey eKey, Vector3 v3Data)
		{
            // Elbow positions become custom dictionary entries again, mirroring the keys
            // PackCustomData used.
            switch (eKey)
			{
                case eSyncPacketKey.v3Left:
					AddCustomObject(MultiplayerAvatarCustomDataKey.LeftElbow, v3Data);
					break;
				case eSyncPacketKey.v3Right:
					AddCustomObject(MultiplayerAvatarCustomDataKey.RightElbow, v3Data);
					break;
				default:
					Debug.LogWarning("MultiplayerSyncPlayerTransformMessage:Vector3Process, unkown key:" + eKey.ToString());
					break;
			}
		}

        public override void QuaternionProcess(eSyncPacketKey eKey, Quaternion qtData)
        {
            if (eKey == eSyncPacketKey.qtRotate)
            {
                AddCustomObject(MultiplayerAvatarCustomDataKey.HeadLocalRotation, qtData);
            }
       
            else
            {
				Debug.LogWarning("MultiplayerSyncPlayerTransformMessage:Quaternion3Process, unkown key:" + eKey.ToString());
			}
        }


        protected void AddCustomObject(MultiplayerAvatarCustomDataKey szKey, object obj)
        {
            // Created lazily, so a message that received no custom values keeps it null.
            if (this.customTransformData == null)
            {
                this.customTransformData = new Dictionary<MultiplayerAvatarCustomDataKey, object>();
            }
            // Dictionary.Add throws ArgumentException when the key is already present, so each
            // custom key can be added only once per dictionary.
            customTransformData.Add(szKey, obj);
        }


		public override void ConvertCustomData(MultiplayerAvatarCustomDataKey szKey, byte[] btArray)
		{
            // A null payload adds nothing.
            if (btArray == null)
            {
                return;
            }


            // Each structured key gets a fresh object that decodes itself with UnPack; the key
            // Generic maps to AvatarFacialData.
            if (szKey == MultiplayerAvatarCustomDataKey.Generic)
            {
                VRMeeting.Data.AvatarFacialData facialData = new VRMeeting.Data.AvatarFacialData();
                facialData.UnPack(btArray);
                this.AddCustomObject(szKey, facialData);
                return;
            }

            else if (szKey == MultiplayerAvatarCustomDataKey.LeftHandPose)
            {
                VRMeeting.Data.AvatarHandPoseData leftHandPose = new VRMeeting.Data.AvatarHandPoseData();
                leftHandPose.UnPack(btArray);
                this.AddCustomObject(szKey, leftHandPose);
                return;
            }

            else if (szKey == MultiplayerAvatarCustomDataKey.RightHandPose)
            {
                VRMeeting.Data.AvatarHandPoseData rightHandPose = new VRMeeting.Data.AvatarHandPoseData();
                rightHandPose.UnPack(btArray);
                this.AddCustomObject(szKey, rightHandPose);
                return;
            }

            else if (szKey == MultiplayerAvatarCustomDataKey.FullBodyBone)
            {
                VRMeeting.Data.AvatarFullBodyBoneData fullBodyBone = new VRMeeting.Data.AvatarFullBodyBoneData();
                fullBodyBone.UnPack(btArray);
                this.AddCustomObject(szKey, fullBodyBone);
                return;
            }

            else if (szKey == MultiplayerAvatarCustomDataKey.ControlWayWasd || szKey == MultiplayerAvatarCustomDataKey.ForcedIdle || szKey == MultiplayerAvatarCustomDataKey.ForcedLeftHandIdle || szKey == MultiplayerAvatarCustomDataKey.ForcedRightHandIdle)
            {
                // The four flag keys share one-byte bool decoding; an empty array makes
                // ReadBoolean throw EndOfStreamException, which is logged and the flag is not
                // added.
                try
                {
                    MemoryStream ms = new MemoryStream(btArray);
                    BinaryReader br = new BinaryReader(ms);

                    bool boolValue = br.ReadBoolean();

                    this.AddCustomObject(szKey, boolValue);
                }
                catch (Exception ex)
                {
                    Debug.Log("[ConvertCustomData] Failed. Ex: " + ex.StackTrace.ToString());
                }
            }

            else
			{
		        Debug.LogWarning("MultiplayerSyncPlayerTransformMessage:ConvertCustomData, unkown key:" + szKey.ToString());
			}
        }
	}
}
