/*
 * Builds and parses a tagged binary packet for multiplayer sync, where nearly every value is
 * written after a one-byte eSyncPacketKey so the reader can switch on it. Sending follows a fixed
 * sequence: StartPack creates the stream and header and returns the writer, the Pack methods
 * append tagged values to that writer, EndPack writes the terminator, and GetPackedData returns
 * the bytes and disposes the stream and writer. Receiving goes through StartUnPack, which walks
 * keys until PacketEnd and hands each decoded value to an abstract callback that a derived class
 * implements. Both directions use the same m_msStream field, so an instance holds one stream at a
 * time.
 */
using System;
using System.IO;
using UnityEngine;



/// <summary>
/// 實作 多人網路傳送的 Byte 封包拆解類別
/// 
/// 2019/11/28
/// 1. 初版定義 SyncPacker
/// 
/// 2022/04/29
/// 1. Beta 版 Refactor －> MultiplayerPacker
/// </summary>

namespace CommonComponent.Multiplayer
{
    /// <summary>
    /// 多人打包器 類別實作
    /// 
    /// 1. BeginPack()
    /// 2. Pack(...)
    /// 3. EndPack()
    /// 4. GetPackedData()
    /// </summary>
    [System.Serializable]
    public abstract class MultiplayerSyncMessagePacker
    {
        public MultiplayerSyncMessagePacker()
        {

        }

        /// <summary>
        /// 手動設定 封包格式版本
        /// </summary>
        /// <param name="ver"></param>
        public void SetBasePackVersion(byte ver)
        {
            // Only affects packets started after this call, since StartPack writes the version
            // byte into the header at the start.
            m_PackVersion = ver;
        }

        /// <summary>
        /// Runtime stream state is excluded from serialization; these are null until StartPack or
        /// StartUnPack creates them, and GetPackedData resets the writer and stream to null.
        /// </summary>
        [System.NonSerialized]
        private MemoryStream m_msStream;
        [System.NonSerialized]
        private BinaryWriter m_bwPacker;
        [System.NonSerialized]
        private BinaryReader m_bwReader;

        /// <summary>
        /// 基本品包器的 封包格式版本
        /// </summary>
        protected byte m_PackVersion = 1;

       
        #region 打包
        /// <summary>
        /// Header layout is the PacketBegin key, the version byte, then the nTimestamp key and an
        /// 8-byte millisecond time only when packOption is non-null, then ObjBegin. With no option
        /// the header is 1 + 1 + 1 = 3 bytes, and with one it is 1 + 1 + 1 + 8 + 1 = 12. Returns
        /// null if setup fails, so callers must check before writing.
        /// </summary>
        public BinaryWriter StartPack(SyncPackOption packOption = null)
        {
            try
            {
                m_msStream = new MemoryStream();
                m_bwPacker = new BinaryWriter(m_msStream);

                /// 呼叫 SetBasePackVersion修改，或 derived class 在此函數中呼叫修改
                m_bwPacker.Write((byte)eSyncPacketKey.PacketBegin);
                // The version byte is written bare with no key in front of it, so the reader can
                // only find it by its position after PacketBegin.
                m_bwPacker.Write(m_PackVersion);

                // Only whether packOption is null matters here; none of its contents are read.
                if(null != packOption)
                {                    
                    long nCurTimestamp = GetCurrentUnixTimestampMillis();
                    m_bwPacker.Write((byte)eSyncPacketKey.nTimestamp);
                    m_bwPacker.Write(nCurTimestamp);
                }

                m_bwPacker.Write((byte)eSyncPacketKey.ObjBegin);
            }
            catch(System.Exception ex)
            {
                // On failure both objects are closed and nulled, so the method returns null, a
                // later EndPack returns false and GetPackedData returns null.
                Debug.Log("MultiplayerSyncMessagePacker:StartPack(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
                if (m_msStream != null) 
                {
                    m_msStream.Close();
                    m_msStream = null;
                }
                if (m_bwPacker != null)
                {
                    m_bwPacker.Close();
                    m_bwPacker = null;
                }
            }

            return m_bwPacker;
        }


        /// <summary>
        /// Fixed UTC origin for the millisecond timestamp; for example, a UtcNow one and a half
        /// seconds after it yields 1500, with any fractional millisecond dropped by the cast.
        /// </summary>
        private static readonly DateTime _UnixEpoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); 
        public static long GetCurrentUnixTimestampMillis()
        {
            return (long)(DateTime.UtcNow - _UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Writes the key, then a BinaryWriter length-prefixed UTF-8 string that StartUnPack reads
        /// back with ReadString under the szPlayerId and szObjId keys. A null string throws inside
        /// the try and is only logged, and there is no result to check.
        /// </summary>
        public void PackString(string szData, eSyncPacketKey eKey, BinaryWriter bwPacker)
        {
            try
            {
                /// 1. 寫入 String data key
                bwPacker.Write((byte)eKey);

                /// 2. 寫入 string
                bwPacker.Write(szData);
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:PackString(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Writes a nested block: the given key, then tagged position, rotation and scale, then
        /// ValueEnd. At 4 bytes per float that is 1 + 13 + 17 + 13 + 1 = 45 bytes. A null td throws
        /// on the first field access after the key byte is already written, and the method then
        /// returns false.
        /// </summary>
        public bool PackTransformData(TransformData td, eSyncPacketKey eKey, BinaryWriter bwPacker)
        {
            bool bRet = false;
            byte byKey = (byte)eKey;
            try
            {
                bwPacker.Write(byKey);
                {
                    PackVector3(td.position, eSyncPacketKey.v3Pos, bwPacker);
                    PackQuaternion(td.rotation, eSyncPacketKey.qtRotate, bwPacker);
                    PackVector3(td.scale, eSyncPacketKey.v3Scale, bwPacker);
                }
                bwPacker.Write((byte)eSyncPacketKey.ValueEnd);

                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:PackTransformData(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// Key plus three 4-byte floats, 13 bytes in all, read back by ReadVec3 in the same x, y, z
        /// order.
        /// </summary>
        public bool PackVector3(Vector3 vec3, eSyncPacketKey eKey, BinaryWriter bwPacker)
        {
            bool bRet = false;
            byte byKey = (byte)eKey;
            try
            {
                bwPacker.Write(byKey);
                bwPacker.Write(vec3.x);
                bwPacker.Write(vec3.y);
                bwPacker.Write(vec3.z);

                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:PackVector3(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// Key plus four floats in x, y, z, w order, 17 bytes, matching the order ReadQuat reads
        /// them in.
        /// </summary>
        public bool PackQuaternion(Quaternion qt, eSyncPacketKey eKey, BinaryWriter bwPacker)
        {
            bool bRet = false;
            byte byKey = (byte)eKey;
            try
            {
                bwPacker.Write(byKey);
                bwPacker.Write(qt.x);
                bwPacker.Write(qt.y);
                bwPacker.Write(qt.z);
                bwPacker.Write(qt.w);

                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:PackQuaternion(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// Custom block: CustomValueBegin, the caller's key byte, a 4-byte Int32 length, the raw
        /// bytes, then CustomValueEnd. Ten data bytes produce 1 + 1 + 4 + 10 + 1 = 17 bytes.
        /// ReadObjectData checks the length against the remaining stream and checks the trailing
        /// end key.
        /// </summary>
        public bool PackCustomBytes(byte szKey, byte[] btArray, BinaryWriter bwPacker)
        {
            bool bRet = false;
            try
            {
                bwPacker.Write((byte)eSyncPacketKey.CustomValueBegin);
                // save key
                bwPacker.Write(szKey);
                // A null btArray throws here, after the begin and key bytes are already written,
                // so the method returns false.
                int count = btArray.Length;
                bwPacker.Write(count);// Save value length 
                bwPacker.Write(btArray);// Save value 
                bwPacker.Write((byte)eSyncPacketKey.CustomValueEnd);

                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:PackQuaternion(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }


        /// <summary>
        /// Writes to the writer created by StartPack, not to a passed-in one. If StartPack failed
        /// or GetPackedData has already run, the null writer throws and the result is false.
        /// </summary>
        public bool EndPack()
        {
            bool bRet = false;
            try
            {
                m_bwPacker.Write((byte)eSyncPacketKey.PacketEnd);
                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:EndPack(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// Returns the bytes written so far, then closes and clears the stream and writer, so it
        /// yields data once per StartPack and a second call returns null. Without a prior EndPack
        /// the bytes lack the PacketEnd terminator, and StartUnPack then runs off the end and
        /// returns false.
        /// </summary>
        public byte[] GetPackedData()
        {
            byte[] btOutput = null;
            try
            {
                if (m_msStream != null) 
                {
                    btOutput = m_msStream.ToArray();
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:GetPackedData(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            if (m_msStream != null) 
            {
                m_msStream.Close();
                m_msStream = null;
            }
            if (m_bwPacker != null)
            {
                m_bwPacker.Close();
                m_bwPacker = null;
            }
            return btOutput;
        }

        /// <summary>
        /// Logs ts2 - ts in milliseconds; for example, 1000 and 1035 log 35.
        /// </summary>
        private void TrackElapsedTime(long ts, long ts2)
        {
            long nTsInt = ts2 - ts;
            Debug.LogFormat("MultiplayerSyncMessagePacker: Pack-Unpack Time diff:{0} ms", nTsInt);
        }

        #endregion

        #region 拆包

        /// <summary>
        /// Callbacks that StartUnPack invokes as each value is decoded; the key passed along tells
        /// the derived class which slot the value belongs to.
        /// </summary>
        public abstract void TransformDataProcess(eSyncPacketKey eKey, TransformData tdData);
        public abstract void StringDataProcess(eSyncPacketKey eKey, string szData);
        public abstract void Vector3Process(eSyncPacketKey eKey, Vector3 v3Data);
        public abstract void QuaternionProcess(eSyncPacketKey eKey, Quaternion qtData);
        public abstract void ConvertCustomData(MultiplayerAvatarCustomDataKey szKey, byte[] btArray);

        /// <summary>
        /// Reads keys one byte at a time until PacketEnd. It returns false on an unknown key, a
        /// failed nested read or any exception, including a null array or a buffer that ends before
        /// PacketEnd. Callbacks fire in stream order as values are read, so a false result can
        /// follow callbacks already made for earlier values.
        /// </summary>
        public bool StartUnPack(byte[] btArray)
        {
            // These temporaries are reused across keys. A transform block that omits a field
            // passes the value left from the previous block, or the default. TransformDataProcess
            // also receives the same instance each time, so a derived class that keeps it should
            // copy it, for example with CopyTransform.
            TransformData tdTemp = new TransformData();
            bool bSuccess = true;
            bool bFinish = true;
            eSyncPacketKey ePkKey;
            Vector3 v3Temp = new Vector3();
            Quaternion qtTemp = new Quaternion();
            long nCurTimestamp = GetCurrentUnixTimestampMillis();
            try
            {
                /// 1. Write data into memory stream
                m_msStream = new MemoryStream(btArray);
                m_bwReader = new BinaryReader(m_msStream);
                while (bFinish)
                {
                    ePkKey = (eSyncPacketKey)m_bwReader.ReadByte();

                    switch (ePkKey)
                    {
                        // The version and timestamp values are read only to move past them;
                        // nothing here uses them.
                        case eSyncPacketKey.Version:
                            byte byVer = m_bwReader.ReadByte();
                            break;

                        case eSyncPacketKey.nTimestamp:
                            {
                                long nTempTimestamp = m_bwReader.ReadInt64();
                            }
                            break;

                        case eSyncPacketKey.szPlayerId:
                        case eSyncPacketKey.szObjId:
                            string szId = m_bwReader.ReadString();
                            StringDataProcess(ePkKey, szId);
                            break;

                        case eSyncPacketKey.PacketEnd:
                            bFinish = false;
                            break;

                        case eSyncPacketKey.tdCameraRig:
                        case eSyncPacketKey.tdHead:
                        case eSyncPacketKey.tdRightHand:
                        case eSyncPacketKey.tdLeftHand:
                        case eSyncPacketKey.tdGeneric:
                            // Assigning both flags means a failed block ends the loop and also
                            // makes the method return false.
                            bSuccess = bFinish = ReadTransformData(ref tdTemp);
                            TransformDataProcess(ePkKey, tdTemp);
                            break;

                        case eSyncPacketKey.v3Left:
                        case eSyncPacketKey.v3Right:
                        case eSyncPacketKey.v3Vec:
                            bSuccess = bFinish = ReadVec3(ref v3Temp);
                            Vector3Process(ePkKey, v3Temp);
                            break;

                        case eSyncPacketKey.qtRotate:
                            bSuccess = bFinish = ReadQuat(ref qtTemp);
                            QuaternionProcess(ePkKey, qtTemp);
                            break;

                        // ReadObjectData consumes the whole custom block, including its end key,
                        // and calls ConvertCustomData itself.
                        case eSyncPacketKey.CustomValueBegin:
                            bSuccess = bFinish = ReadObjectData();
                            break;

                        case eSyncPacketKey.ObjBegin:
                            break;

                        // Skips the keyless version byte that StartPack writes right after
                        // PacketBegin.
                        case eSyncPacketKey.PacketBegin:
                            m_bwReader.ReadByte();
                            break;
                        // Also reached by v3Pos, v3Scale and ValueEnd, which have cases only
                        // inside ReadTransformData.
                        default:
                            bFinish = false;
                            bSuccess = false;
                            Debug.Log("MultiplayerSyncMessagePacker:StartUnPack(): Unknow Key: " + ePkKey.ToString());
                            break;
                    }
                }

            }
            catch (System.Exception ex)
            {
                bSuccess = false;
                Debug.Log("MultiplayerSyncMessagePacker:StartUnPack(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bSuccess;
        }

        /// <summary>
        /// Fills only the fields whose keys appear, in any order, until ValueEnd. An unexpected key
        /// also ends the block after logging, and the result reflects only the last vector or
        /// quaternion read, so it is true for a block with no fields. A read past the end throws
        /// out to StartUnPack's handler.
        /// </summary>
        private bool ReadTransformData(ref TransformData tData)
        {
            bool bFinish = true;
            bool bSuccess = true;
            Vector3 v3Temp = new Vector3();
            Quaternion qtTemp = new Quaternion();
            while (bFinish)
            {
                eSyncPacketKey eKey = (eSyncPacketKey)m_bwReader.ReadByte();

                switch (eKey)
                {
                    case eSyncPacketKey.v3Pos:
                        bSuccess = ReadVec3(ref v3Temp);
                        if (bSuccess)
                        {
                            tData.position = v3Temp;
                        }
                        break;
                    case eSyncPacketKey.v3Scale:
                        bSuccess = ReadVec3(ref v3Temp);
                        if (bSuccess)
                        {
                            tData.scale = v3Temp;
                        }
                        break;
                    case eSyncPacketKey.qtRotate:
                        bSuccess = ReadQuat(ref qtTemp);
                        if (bSuccess)
                        {
                            tData.rotation = qtTemp;
                        }
                        break;

                    case eSyncPacketKey.ValueEnd:
                        bFinish = false;
                        break;
                    default:
                        bFinish = false;
                        Debug.Log("MultiplayerSyncMessagePacker:ReadTransformData(): Endread:" + eKey.ToString());
                        break;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Any exception, such as fewer than 12 bytes left, becomes false, and components read
        /// before the failure stay written into v3.
        /// </summary>
        private bool ReadVec3(ref Vector3 v3)
        {
            bool bRet = false;

            try
            {
                v3.x = m_bwReader.ReadSingle();
                v3.y = m_bwReader.ReadSingle();
                v3.z = m_bwReader.ReadSingle();

                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:ReadVec3(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }

        private bool ReadQuat(ref Quaternion qt)
        {
            bool bRet = false;

            try
            {
                qt.x = m_bwReader.ReadSingle();
                qt.y = m_bwReader.ReadSingle();
                qt.z = m_bwReader.ReadSingle();
                qt.w = m_bwReader.ReadSingle();

                bRet = true;
            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:ReadQuat(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// Returns false without calling ConvertCustomData on a negative or oversized length, a
        /// wrong end key or a read error.
        /// </summary>
        private bool ReadObjectData()
        {
            bool bRet = false;

            try
            {
                // Read Key
                MultiplayerAvatarCustomDataKey szKey = (MultiplayerAvatarCustomDataKey)m_bwReader.ReadByte();
                // Data Length
                int nDataLen = m_bwReader.ReadInt32();
                Stream baseStream = m_bwReader.BaseStream;
                // Rejects lengths beyond the unread bytes before reading them. For example, with a
                // 30-byte stream at position 20, a length of 15 fails because only 10 bytes
                // remain.
                if (nDataLen < 0 || nDataLen > baseStream.Length - baseStream.Position)
                {
                    Debug.LogError("MultiplayerSyncMessagePacker:ReadObjectData() invalid data length:" + nDataLen);
                    return bRet;
                }
                // Data
                byte[] btData = m_bwReader.ReadBytes(nDataLen);
                // end
                byte EndRead = m_bwReader.ReadByte();

                // The end key must directly follow the data; any other byte there means the stated
                // length did not match the packed bytes.
                if (EndRead == ((byte)eSyncPacketKey.CustomValueEnd))
                {
                    ConvertCustomData(szKey, btData);
                    bRet = true;
                }
                else
                {
                    Debug.LogError("MultiplayerSyncMessagePacker:ReadObjectData() unknow end key:" + EndRead);
                }

            }
            catch (System.Exception ex)
            {
                Debug.Log("MultiplayerSyncMessagePacker:ReadObjectData(), failed.");
                Debug.Log("ex: " + ex.StackTrace);
            }

            return bRet;
        }
        #endregion

        /// <summary>
        /// Copies the three fields into an existing target instead of replacing the reference, so
        /// anything holding target sees the new values.
        /// </summary>
        protected void CopyTransform(TransformData target, TransformData src)
        {
            target.position = src.position;
            target.rotation = src.rotation;
            target.scale = src.scale;
        }
    }
}
