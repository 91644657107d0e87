/*
 * Holds avatar records from a server and three payload types that turn facial, full-body bone and
 * hand pose state into byte arrays and back for multiplayer sync. Each payload overrides PackData
 * and UnPack from PackObjectBase. A BinaryWriter writes the fields in a fixed order, and UnPack
 * must read them back in exactly that order. The streams are created at the start of a call and
 * closed and cleared at its end, so calls share no stream state. Only the bone payload wraps its
 * bytes in GZip. Failures inside the pack and unpack steps are caught and logged rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using CommonComponent.Multiplayer;
using UnityEngine;
using VRAvatar;

namespace VRMeeting.Data
{
    public class ServerAvatarData
    {
        public long id;
        public string data;
        public VRAvatar.AvatarCreator.AvatarType dataType;
        public string binaryDataUrl;
        public string vrmBinaryDataUrl;
        public long updateTime;
        public string metadata;
        public bool isEncrypted;
    }

    public class ServerAvatarListData
    {
        public long CurrentAvatarId;
        public List<ServerAvatarData> Avatars;
    }

    /// <summary>
    /// Eye and lip blend-shape weights plus both gaze directions. The packed form starts with the
    /// six gaze floats (24 bytes). Then come tagged sections, each a ShapeType byte, a one-byte
    /// entry count, and a byte key and float weight per entry. A ShapeType.None byte closes the
    /// stream. For 2 eye entries and an empty lip map that is 24 + (2 + 2*5) + 2 + 1 = 39 bytes.
    /// </summary>
    [Serializable]
    public class AvatarFacialData : PackObjectBase
    {
        public Dictionary<ViveSR.anipal.Eye.EyeShape_v2, float> eyeWeightings = new Dictionary<ViveSR.anipal.Eye.EyeShape_v2, float>();
        public Dictionary<ViveSR.anipal.Lip.LipShape_v2, float> lipWeightings = new Dictionary<ViveSR.anipal.Lip.LipShape_v2, float>();
        public Vector3 leftEyeGazeDirection;
        public Vector3 rightEyeGazeDirection;

        /// <summary>
        /// Scratch streams that live for one PackData or UnPack call. Each call creates them when
        /// they are null and closes and clears them before returning. NonSerialized keeps them out
        /// of serialization.
        /// </summary>
        [NonSerialized] MemoryStream m_msStream;
        [NonSerialized] BinaryWriter m_bwPacker;
        [NonSerialized] BinaryReader m_bwReader;

        /// <summary>
        /// A null map skips its whole section, tag included, and UnPack accepts this because it
        /// dispatches on tags. If any write throws, the result stays null, but the streams are
        /// still closed below.
        /// </summary>
        public override byte[] PackData()
        {
            byte[] btByte = null;

            if (null == m_msStream)
            {
                m_msStream = new MemoryStream();
                m_bwPacker = new BinaryWriter(m_msStream);
            }

            try
            {
                m_bwPacker.Write(leftEyeGazeDirection.x);
                m_bwPacker.Write(leftEyeGazeDirection.y);
                m_bwPacker.Write(leftEyeGazeDirection.z);

                m_bwPacker.Write(rightEyeGazeDirection.x);
                m_bwPacker.Write(rightEyeGazeDirection.y);
                m_bwPacker.Write(rightEyeGazeDirection.z);

                if (this.eyeWeightings != null)
                {
                    m_bwPacker.Write((byte)ShapeType.Eye);
                    // The cast keeps only the low 8 bits of the count, so a section can describe
                    // at most 255 entries. Keys are likewise narrowed to one byte each.
                    m_bwPacker.Write((byte)eyeWeightings.Count);
                    foreach (var kvp in eyeWeightings)
                    {
                        m_bwPacker.Write((byte)kvp.Key);
                        m_bwPacker.Write(kvp.Value);
                    }
                }

                if (this.lipWeightings != null)
                {
                    m_bwPacker.Write((byte)ShapeType.Lip);
                    m_bwPacker.Write((byte)lipWeightings.Count);
                    foreach (var kvp in lipWeightings)
                    {
                        m_bwPacker.Write((byte)kvp.Key);
                        m_bwPacker.Write(kvp.Value);
                    }
                }

                // End marker: UnPack keeps reading sections until it meets this byte.
                m_bwPacker.Write((byte)ShapeType.None);

                btByte = m_msStream.ToArray();
            }
            catch (Exception ex)
            {
                Debug.Log($"[AvatarFacialData][PackData] Failed. Ex: {ex.StackTrace}");
            }
            if (null != m_msStream)
            {
                m_msStream.Close();
                m_msStream = null;
            }

            if (null != m_bwPacker)
            {
                m_bwPacker.Close();
                m_bwPacker = null;
            }
            return btByte;
        }

        /// <summary>
        /// Reads the gaze vectors, then sections until the None tag, so sections may come in any
        /// order. A map is replaced by a fresh dictionary only when its count is above zero; a zero
        /// count leaves the current dictionary and its weights as they were. A truncated array
        /// raises EndOfStreamException, which is logged, and fields read before that point keep
        /// their new values.
        /// </summary>
        public override void UnPack(byte[] btArray)
        {
            try
            {

                // The reader is built only when no stream is left over. It is cleared at the end,
                // so the next call wraps its own array.
                if (null == m_msStream)
                {
                    m_msStream = new MemoryStream(btArray);
                    m_bwReader = new BinaryReader(m_msStream);
                }
                leftEyeGazeDirection.x = m_bwReader.ReadSingle();
                leftEyeGazeDirection.y = m_bwReader.ReadSingle();
                leftEyeGazeDirection.z = m_bwReader.ReadSingle();

                rightEyeGazeDirection.x = m_bwReader.ReadSingle();
                rightEyeGazeDirection.y = m_bwReader.ReadSingle();
                rightEyeGazeDirection.z = m_bwReader.ReadSingle();

                int iCount = 0;
                bool boolIsEnd = false;
                while (!boolIsEnd)
                {
                    ShapeType shapeType = (ShapeType)m_bwReader.ReadByte();
                    switch (shapeType)
                    {
                        case ShapeType.None:
                            boolIsEnd = true;
                            break;
                        case ShapeType.Eye:
                            iCount = m_bwReader.ReadByte();
                            if (iCount > 0)
                            {
                                eyeWeightings = new Dictionary<ViveSR.anipal.Eye.EyeShape_v2, float>();
                                for (int iIndex = 0; iIndex < iCount; iIndex++)
                                {
                                    this.eyeWeightings.Add((ViveSR.anipal.Eye.EyeShape_v2)m_bwReader.ReadByte(), m_bwReader.ReadSingle());
                                }
                            }
                            break;
                        case ShapeType.Lip:
                            iCount = m_bwReader.ReadByte();
                            if (iCount > 0)
                            {
                                lipWeightings = new Dictionary<ViveSR.anipal.Lip.LipShape_v2, float>();
                                for (int iIndex = 0; iIndex < iCount; iIndex++)
                                {
                                    this.lipWeightings.Add((ViveSR.anipal.Lip.LipShape_v2)m_bwReader.ReadByte(), m_bwReader.ReadSingle());
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log($"[AvatarFacialData][UnPack] Failed. Ex: {ex.StackTrace}");
            }
            if (null != m_bwReader)
            {
                m_bwReader.Close();
                m_bwReader = null;
            }
            m_msStream = null;
        }

        private enum ShapeType
        {
            None = 0,
            Eye,
            Lip,
        }
    }

    /// <summary>
    /// Transforms for the fixed FullBodyBoneSyncController.FullBodyBoneSize bone slots. Each slot
    /// packs a validity bool of one byte. A valid slot adds position and Euler angles as six
    /// floats, and slot 0 alone also carries scale. The finished buffer is GZip-compressed.
    /// </summary>
    [Serializable]
    public class AvatarFullBodyBoneData : PackObjectBase
    {
        [NonSerialized] MemoryStream memoryStream;
        [NonSerialized] BinaryWriter binaryWriter;
        [NonSerialized] BinaryReader binaryReader;

        private const bool EnableCompressData = true;

        /// <summary>
        /// PackData and UnPack both index this array from 0 to FullBodyBoneSize - 1, so it must
        /// hold at least that many slots. A shorter array ends in a logged
        /// IndexOutOfRangeException.
        /// </summary>
        BoneTransformData[] boneTransformDatas;
        public BoneTransformData[] BoneTransformDatas
        {
            get
            {
                return boneTransformDatas;
            }
        }

        public AvatarFullBodyBoneData()
        {
            boneTransformDatas = new BoneTransformData[FullBodyBoneSyncController.FullBodyBoneSize];
        }

        /// <summary>
        /// Keeps the caller's array reference, so later UnPack calls write into that same array.
        /// </summary>
        public AvatarFullBodyBoneData(BoneTransformData[] boneTransformDatas)
        {
            this.boneTransformDatas = boneTransformDatas;
        }

        #region Compress Data

        /// <summary>
        /// The GZipStream is disposed before ToArray so that its final block and footer reach
        /// outputMemoryStream. On failure the input comes back unchanged, and that includes a null
        /// input from a failed pack.
        /// </summary>
        private byte[] CompressData(byte[] inputBytes)
        {
            try
            {
                using (MemoryStream outputMemoryStream = new MemoryStream())
                {
                    using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(outputMemoryStream, System.IO.Compression.CompressionMode.Compress))
                    {
                        gZipStream.Write(inputBytes, 0, inputBytes.Length);
                    }
                    return outputMemoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[AvatarFullBodyBoneData][CompressData] Failed. Ex: {ex.StackTrace}");
                return inputBytes;
            }
        }

        /// <summary>
        /// On failure, such as input that is not GZip data, the bytes are returned as they are, and
        /// UnPack then parses them as the raw layout.
        /// </summary>
        private byte[] DecompressData(byte[] inputBytes)
        {
            try
            {
                using (MemoryStream inputMemoryStream = new MemoryStream(inputBytes))
                using (MemoryStream outputMemoryStream = new MemoryStream())
                using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(inputMemoryStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    gZipStream.CopyTo(outputMemoryStream);
                    return outputMemoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[AvatarFullBodyBoneData][DecompressData] Failed. Ex: {ex.StackTrace}");
                return inputBytes;
            }
        }

        #endregion Compress Data

        /// <summary>
        /// Example: a valid slot 0, a valid slot 1 and all other slots invalid. The raw stream is 1
        /// + 24 bytes plus the scale for slot 0, 1 + 24 for slot 1, and one byte for each remaining
        /// slot, all before compression.
        /// </summary>
        public override byte[] PackData()
        {
            byte[] btByte = null;

            if (null == memoryStream)
            {
                memoryStream = new MemoryStream();
                binaryWriter = new BinaryWriter(memoryStream);
            }

            try
            {
                int fullBodyBoneSize = FullBodyBoneSyncController.FullBodyBoneSize;
                for (int iIndex = 0; iIndex < fullBodyBoneSize; iIndex++)
                {
                    BoneTransformData boneTransformData = boneTransformDatas[iIndex];
                    // A null entry is packed the same as an invalid one, as a single false byte.
                    bool boolIsValid = boneTransformData != null && boneTransformData.isValid;
                    binaryWriter.Write(boolIsValid);
                    if (boolIsValid)
                    {
                        WriteVector3(binaryWriter, boneTransformData.position);
                        WriteVector3(binaryWriter, boneTransformData.eularAngle);

                        if (iIndex == 0)
                        {
                            // UnPack reads this value back with ReadSingle, and only for slot 0.
                            binaryWriter.Write(boneTransformData.scale);
                        }
                    }
                }
                btByte = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Debug.LogError($"[AvatarFullBodyBoneData][PackData] Failed. Ex: {ex.StackTrace}");
            }

            if (null != memoryStream)
            {
                memoryStream.Close();
                memoryStream = null;
            }

            if (null != binaryWriter)
            {
                binaryWriter.Close();
                binaryWriter = null;
            }

            // Compression runs after the streams are closed, on the finished array.
            btByte = CompressData(btByte);

            return btByte;
        }

        public override void UnPack(byte[] btArray)
        {
            // Decompressing first gives the reader the same raw layout PackData wrote.
            btArray = DecompressData(btArray);

            try
            {
                if (null == memoryStream)
                {
                    memoryStream = new MemoryStream(btArray);
                    binaryReader = new BinaryReader(memoryStream);
                }

                int iCount = FullBodyBoneSyncController.FullBodyBoneSize;
                for (int iIndex = 0; iIndex < iCount; iIndex++)
                {
                    bool boolIsValid = binaryReader.ReadBoolean();
                    // Each slot gets a new BoneTransformData, so references to old entries held
                    // elsewhere stop tracking the array. Invalid slots keep the default position
                    // and angles.
                    boneTransformDatas[iIndex] = new BoneTransformData();
                    boneTransformDatas[iIndex].isValid = boolIsValid;

                    if (boolIsValid)
                    {
                        ReadVector3(binaryReader, ref boneTransformDatas[iIndex].position);
                        ReadVector3(binaryReader, ref boneTransformDatas[iIndex].eularAngle);

                        if (iIndex == 0)
                        {
                            boneTransformDatas[iIndex].scale = binaryReader.ReadSingle();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError($"[AvatarFullBodyBoneData][UnPack] Failed. Ex: {ex.StackTrace}");
            }
            if (null != binaryReader)
            {
                binaryReader.Close();
                binaryReader = null;
            }
            memoryStream = null;
        }

        /// <summary>
        /// 寫入三維向量
        /// </summary>
        /// <param name="binaryWriter">寫入流</param>
        /// <param name="value">三維向量值</param>
        private void WriteVector3(BinaryWriter binaryWriter, Vector3 value)
        {
            binaryWriter.Write(value.x);
            binaryWriter.Write(value.y);
            binaryWriter.Write(value.z);
        }

        /// <summary>
        /// 讀取三維向量
        /// </summary>
        /// <param name="binaryReader">讀取流</param>
        /// <param name="value">三維向量值</param>
        private void ReadVector3(BinaryReader binaryReader, ref Vector3 value)
        {
            value.x = binaryReader.ReadSingle();
            value.y = binaryReader.ReadSingle();
            value.z = binaryReader.ReadSingle();
        }
    }

    /// <summary>
    /// Palm and hand-ray poses plus a variable list of finger rotations. The packed form is palm
    /// position (12 bytes), palm rotation (16), ray position (12) and ray rotation (16). A one-byte
    /// count follows, then 16 bytes per finger rotation. With 15 rotations that is 56 + 1 + 240 =
    /// 297 bytes.
    /// </summary>
    [Serializable]
    public class AvatarHandPoseData : PackObjectBase
    {
        /// <summary>
        /// Evaluates to 6 + 9 = 15.
        /// </summary>
        public static readonly int FingerRotationCount = 3 * 2 + 3 * 3;

        public Vector3 palmPosition;
        public Quaternion palmRotation;
        public Vector3 handRayPosition;
        public Quaternion handRayRotation;
        public Quaternion[] fingerLocalRotations;

        [NonSerialized] MemoryStream memoryStream;
        [NonSerialized] BinaryWriter binaryWriter;
        [NonSerialized] BinaryReader binaryReader;

        public override byte[] PackData()
        {
            byte[] btByte = null;

            if (null == memoryStream)
            {
                memoryStream = new MemoryStream();
                binaryWriter = new BinaryWriter(memoryStream);
            }

            try
            {
                WriteVector3(binaryWriter, palmPosition);
                WriteQuaternion(binaryWriter, palmRotation);
                WriteVector3(binaryWriter, handRayPosition);
                WriteQuaternion(binaryWriter, handRayRotation);

                // When fingerLocalRotations is null, neither the count byte nor any rotation is
                // written, so the buffer ends after the 56 pose bytes.
                if (this.fingerLocalRotations != null)
                {
                    // The cast keeps only the low 8 bits of the length.
                    binaryWriter.Write((byte)fingerLocalRotations.Length);

                    for (int iIndex = 0; iIndex < this.fingerLocalRotations.Length; iIndex++)
                    {
                        WriteQuaternion(binaryWriter, this.fingerLocalRotations[iIndex]);
                    }
                }

                btByte = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Debug.Log($"[AvatarHandPoseData][PackData] Failed. Ex: {ex.StackTrace}");
            }
            if (null != memoryStream)
            {
                memoryStream.Close();
                memoryStream = null;
            }

            if (null != binaryWriter)
            {
                binaryWriter.Close();
                binaryWriter = null;
            }
            return btByte;
        }

        /// <summary>
        /// Reads the four poses, then allocates a new array of the stored length, so an array from
        /// an earlier call is not reused. A buffer that ends after the pose bytes throws when the
        /// count is read. The exception is logged, and fingerLocalRotations keeps its previous
        /// array.
        /// </summary>
        public override void UnPack(byte[] btArray)
        {
            try
            {
                if (null == memoryStream)
                {
                    memoryStream = new MemoryStream(btArray);
                    binaryReader = new BinaryReader(memoryStream);
                }

                ReadVector3(binaryReader, ref palmPosition);
                ReadQuaternion(binaryReader, ref palmRotation);
                ReadVector3(binaryReader, ref handRayPosition);
                ReadQuaternion(binaryReader, ref handRayRotation);

                int iLen = binaryReader.ReadByte();
                fingerLocalRotations = new Quaternion[iLen];

                for (int iIndex = 0; iIndex < iLen; iIndex++)
                {
                    ReadQuaternion(binaryReader, ref fingerLocalRotations[iIndex]);
                }
            }
            catch (Exception ex)
            {
                Debug.Log($"[AvatarHandPoseData][UnPack] Failed. Ex: {ex.StackTrace}");
            }
            if (null != binaryReader)
            {
                binaryReader.Close();
                binaryReader = null;
            }
            memoryStream = null;
        }

        /// <summary>
        /// 寫入三維向量
        /// </summary>
        /// <param name="binaryWriter">寫入流</param>
        /// <param name="value">三維向量值</param>
        private void WriteVector3(BinaryWriter binaryWriter, Vector3 value)
        {
            binaryWriter.Write(value.x);
            binaryWriter.Write(value.y);
            binaryWriter.Write(value.z);
        }

        /// <summary>
        /// 寫入四位元
        /// </summary>
        /// <param name="binaryWriter">寫入流</param>
        /// <param name="value">四位元值</param>
        private void WriteQuaternion(BinaryWriter binaryWriter, Quaternion value)
        {
            binaryWriter.Write(value.x);
            binaryWriter.Write(value.y);
            binaryWriter.Write(value.z);
            binaryWriter.Write(value.w);
        }

        /// <summary>
        /// 讀取三維向量
        /// </summary>
        /// <param name="binaryReader">讀取流</param>
        /// <param name="value">三維向量值</param>
        private void ReadVector3(BinaryReader binaryReader, ref Vector3 value)
        {
            value.x = binaryReader.ReadSingle();
            value.y = binaryReader.ReadSingle();
            value.z = binaryReader.ReadSingle();
        }

        /// <summary>
        /// 讀取四位元
        /// </summary>
        /// <param name="binaryReader">讀取流</param>
        /// <param name="value">四位元值</param>
        private void ReadQuaternion(BinaryReader binaryReader, ref Quaternion value)
        {
            value.x = binaryReader.ReadSingle();
            value.y = binaryReader.ReadSingle();
            value.z = binaryReader.ReadSingle();
            value.w = binaryReader.ReadSingle();
        }
    }
}
