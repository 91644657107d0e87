/*
 * Keeps a registry of synced objects, indexed both by object id and by GameObject, where each
 * entry's predictor holds the object's latest transform. Outgoing:
 * StartLocalObjectTransformTracking runs a coroutine that, every 0.05 s, reads the Unity transform
 * of entries with doSyncingOut set and passes it to SendObjectTransform. That method updates the
 * local predictor and sends an unreliable message to the other clients. Incoming: once a derived
 * class calls StartListeningNetworkManagerEvent, ReceivedNetworkMessageCallback unpacks matching
 * messages, feeds the predictor and raises ModelTransformChangedEvent. Other code reads results
 * through GetObjectTransform.
 */
using Clinic.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.ModelInteraction;

/// <summary>
/// 定義/實作 多人同步的 Transform 管理類別（MultiplayerTransformSyncManager）
/// 
/// 2022/05/01
/// 1. 初版定義 MultiplayerTransformSyncManager
/// </summary>
namespace CommonComponent.Multiplayer
{

    /// <summary>
    /// 實作多人同步的 ObjectTransform 管理類別
    /// 
    /// - 重要參考類別文件
    /// (1) Utility\NetworkManager\Core\NetworkPhotonManager.cs
    /// (2) Multiplayer\MultiplayerSyncTransformManager.cs
    /// </summary>
    public class MultiplayerTransformSyncManager : MonoBehaviour
    {
        /// <summary>
        /// 用於追蹤註冊中的 同步物件 的資料結構
        /// </summary>
        protected class RegisteredObjectData
        {
            public string objectId;
            public string underFolder;
            /// <summary>
            /// Holds the latest transform for the object; UpdateObjectTransform and DoAutoRotate
            /// write it, and GetObjectTransform reads it.
            /// </summary>
            public MultiplayerTransformPredictor predictor;
            public GameObject targetObject;
            /// <summary>
            /// Only entries with this set are sent by the tracking coroutine, and RegisterObject
            /// always stores false.
            /// </summary>
            public bool doSyncingOut = false;
            public string assetBundleFileName;
            public string assetBundleMainObjectName;
            public bool isOriginalModel = false;
            public bool isOwner = false;
            public bool isAutoRotating = false;
            public bool isCoOwnerEmpty = false;
        }

        /// <summary>
        /// 註冊中的 同步物件清單
        /// </summary>
        protected Dictionary<string, RegisteredObjectData> registeredIdToObjectDataList
            = new Dictionary<string, RegisteredObjectData>();

        /// <summary>
        /// Reverse index of the same entries keyed by GameObject, used by GetRegisteredObjectData;
        /// register, unregister and clear update it together with the id map.
        /// </summary>
        protected Dictionary<GameObject, RegisteredObjectData> registeredObjectToObjectDataList
            = new Dictionary<GameObject, RegisteredObjectData>();


        /// <summary>
        /// Scratch TransformData reused for every object the coroutine sends; SendObjectTransform
        /// finishes packing it before the next object overwrites it.
        /// </summary>
        private TransformData tempObjTransform = new TransformData();


        /// <summary>
        /// Stops the tracking coroutine if one was started.
        /// </summary>
        private void OnDestroy()
        {
            if (getAndSendLocalObjectTransformCoroutine != null)
            {
                StopCoroutine(getAndSendLocalObjectTransformCoroutine);
            }
        }


        /// <summary>
        /// Subscribes only if NetworkManager.instance exists at call time; otherwise incoming
        /// transforms are not applied until this is called again.
        /// </summary>
        protected void StartListeningNetworkManagerEvent()
        {
            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.StartListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
            }
        }

        protected void StopListeningNetworkManagerEvent()
        {
            if (NetworkManager.instance != null)
            {
                NetworkManager.instance.StopListenOnReceivedMessageEvent(ReceivedNetworkMessageCallback);
            }
        }


        #region Registration management for network
        /// <summary>
        /// Send period in seconds: 0.05 gives 20 sends per second for each object with doSyncingOut
        /// set.
        /// </summary>
        public const float sendLocalObjectTransformInterval = 0.05f;
        private const float forceSyncTime = 1f;
        /// <summary>
        /// Grows by Time.deltaTime once per coroutine pass and is reset to 0 once it reaches
        /// forceSyncTime.
        /// </summary>
        private float forceSyncElapse = 0f;

        /// <summary>
        /// One wait object is reused on every pass instead of allocating a new one each loop.
        /// </summary>
        private WaitForSeconds tempWaitIntervals = new WaitForSeconds(sendLocalObjectTransformInterval);
        IEnumerator getAndSendLocalObjectTransformCoroutine;

        /// <summary>
        /// Builds a fresh predictor and entry, then indexes the entry by id and by GameObject. A
        /// duplicate id keeps the old entry under that id, yet a new GameObject still gets the new
        /// entry, so the two maps can then disagree. A null thisObject makes the GameObject lookup
        /// throw.
        /// </summary>
        public void RegisterObject(string objectId, GameObject thisObject, string assetBundleFileName, string underFolder, string assetBundleMainObjectName, bool isOriginalModel, bool isOwner, bool isCoOwnerEmpty, bool isAutoRotating)
        {
            Debug.Log("[MultiplayerObjectManager][RegisterObject] Register object " + objectId);
            RegisteredObjectData data = new RegisteredObjectData();
            data.objectId = objectId;
            data.predictor = new MultiplayerTransformPredictor();
            data.targetObject = thisObject;
            data.doSyncingOut = false;

            data.assetBundleFileName = assetBundleFileName;
            data.underFolder = underFolder;
            data.assetBundleMainObjectName = assetBundleMainObjectName;
            data.isOriginalModel = isOriginalModel;
            data.isOwner = isOwner;
            data.isCoOwnerEmpty = isCoOwnerEmpty;
            data.isAutoRotating = isAutoRotating;

            if (registeredIdToObjectDataList.ContainsKey(objectId))
            {
                Debug.Log("[MultiplayerObjectManager][RegisterObject] Already registered for the objectId: " + objectId);
            }
            else
            {
                registeredIdToObjectDataList.Add(objectId, data);
            }

            if (registeredObjectToObjectDataList.ContainsKey(thisObject))
            {
                Debug.Log("[MultiplayerObjectManager][RegisterObject] Already registered for the object: " + thisObject.name);
                return;
            }
            registeredObjectToObjectDataList.Add(thisObject, data);
        }

        private GameObject GetGameObject(string objectId)
        {
            RegisteredObjectData data = null;
            if (registeredIdToObjectDataList.TryGetValue(objectId, out data))
            {
                return data.targetObject;
            }

            return null;
        }

        public void UnregisterObject(string objectId)
        {
            Debug.Log("[MultiplayerObjectManager][UnregisterObject] Unregister object " + objectId);
            // Looked up before removal, because once the id entry is gone the GameObject can no
            // longer be found from the id.
            GameObject thisObject = GetGameObject(objectId);

            if (registeredIdToObjectDataList.ContainsKey(objectId))
            {
                registeredIdToObjectDataList.Remove(objectId);
            }

            if (thisObject != null && registeredObjectToObjectDataList.ContainsKey(thisObject))
            {
                registeredObjectToObjectDataList.Remove(thisObject);
            }
        }

        /// <summary>
        /// Ignores unknown ids and null data. Position and rotation go through the Set calls and,
        /// when overrideCurrent is true, also through the Override calls; scale is only ever set.
        /// </summary>
        public void UpdateObjectTransform(string objectId, TransformData transformData, bool overrideCurrent = false)
        {
            if (registeredIdToObjectDataList.ContainsKey(objectId) && transformData != null)
            {
                registeredIdToObjectDataList[objectId].predictor.SetCurrentPosition(transformData.position);
                registeredIdToObjectDataList[objectId].predictor.SetCurrentRotation(transformData.rotation);

                if (overrideCurrent)
                {
                    registeredIdToObjectDataList[objectId].predictor.OverrideCurrentPosition(transformData.position);
                    registeredIdToObjectDataList[objectId].predictor.OverrideCurrentRotation(transformData.rotation);
                }

                registeredIdToObjectDataList[objectId].predictor.SetCurrentScale(transformData.scale);
            }
        }

        /// <summary>
        /// When the predictor is valid, first places the object at the predictor's source
        /// transform. It then rotates rotY degrees about world Y and writes the result back into
        /// the predictor. For example, rotY of 2 per call turns the object 90 degrees after 45
        /// calls.
        /// </summary>
        public void DoAutoRotate(string objectId, float rotY)
        {
            if (registeredIdToObjectDataList.ContainsKey(objectId))
            {
                GameObject targetObj = registeredIdToObjectDataList[objectId].targetObject;
                MultiplayerTransformPredictor predict = registeredIdToObjectDataList[objectId].predictor;

                if (null != targetObj && null != predict)
                {
                    if (predict.IsValid())
                    {
                        targetObj.transform.position = predict.GetCurrentSourcePosition();
                        targetObj.transform.rotation = predict.GetCurrentSourceRotation();
                        targetObj.transform.localScale = predict.GetCurrentSourceScale();
                    }

                    targetObj.transform.Rotate(new Vector3(0, rotY, 0), Space.World);

                    //push to position component & transform component
                    predict.SetCurrentPosition(targetObj.transform.position);
                    predict.SetCurrentRotation(targetObj.transform.rotation);
                    predict.SetCurrentScale(targetObj.transform.localScale);
                }
            }
        }

        /// <summary>
        /// objectData is null whenever this returns false.
        /// </summary>
        protected bool GetRegisteredObjectData(GameObject thisGameObject, out RegisteredObjectData objectData)
        {
            objectData = null;
            if (registeredObjectToObjectDataList.TryGetValue(thisGameObject, out objectData))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false only for an unknown id or a null stored entry. A known id whose predictor
        /// is not valid still returns true with transformData null, so callers must check both.
        /// Otherwise it returns a new TransformData built from the predictor's current values.
        /// </summary>
        public bool GetObjectTransform(string objectId, out TransformData transformData)
        {
            RegisteredObjectData objectData = null;

            transformData = null;

            if (registeredIdToObjectDataList.TryGetValue(objectId, out objectData))
            {
                if (objectData == null)
                {
                    return false;
                }

                if (objectData.predictor.IsValid())
                {
                    transformData = new TransformData(objectData.predictor.GetCurrentPosition(),
                        objectData.predictor.GetCurrentRotation(),
                        objectData.predictor.GetCurrentScale());
                }
                return true;
            }


            return false;
        }

        /// <summary>
        /// Clears both maps together, and their predictors go with them.
        /// </summary>
        public void ClearAllRegisteredObjects()
        {
            registeredIdToObjectDataList.Clear();
            registeredObjectToObjectDataList.Clear();
        }
        #endregion







        #region Start/Stop local object transform tracking and send
        /// <summary>
        /// Each call starts a new coroutine and replaces the stored reference, so
        /// StopLocalObjectTransformTracking and OnDestroy stop only the most recent one.
        /// </summary>
        public void StartLocalObjectTransformTracking()
        {
            getAndSendLocalObjectTransformCoroutine = GetAndSendLocalObjectTransform();
            StartCoroutine(getAndSendLocalObjectTransformCoroutine);
        }

        public void StopLocalObjectTransformTracking()
        {
            if (getAndSendLocalObjectTransformCoroutine != null)
            {
                StopCoroutine(getAndSendLocalObjectTransformCoroutine);
            }
        }

        /// <summary>
        /// Updates the local predictor first, even when no NetworkManager exists, so this client's
        /// reads match what it sends. It then packs the data and sends it unreliably to other
        /// clients under message id 42, the id ReceivedNetworkMessageCallback filters on, so a lost
        /// packet is simply replaced by the next send.
        /// </summary>
        public void SendObjectTransform(string objectId, TransformData transformData)
        {
            UpdateObjectTransform(objectId, transformData, false);

            MultiplayerSyncObjectTransformMessage message = new MultiplayerSyncObjectTransformMessage(objectId, transformData);

            if (NetworkManager.instance != null)
            {
                byte[] btData = message.PackDataToBytes(null);
                MessageInfo msgInfo = new MessageInfo(NetworkTargets.OTHERS, 42, btData, "", -1);
                NetworkManager.instance.SendMessageUnreliable(msgInfo, false);
            }
        }

        /// <summary>
        /// Ignores every other message id. Received transforms go through UpdateObjectTransform
        /// without override, so unknown object ids are dropped, yet ModelTransformChangedEvent is
        /// raised for the id either way.
        /// </summary>
        private void ReceivedNetworkMessageCallback(MessageInfo message)
        {
            if (message.messageId == 42)
            {
                MultiplayerSyncObjectTransformMessage transformMessage = new MultiplayerSyncObjectTransformMessage();
                transformMessage.UnPackBytesData(message.data);
                UpdateObjectTransform(transformMessage.objectId, transformMessage.objectTransformData, false);

                EventBus.TriggerEvent(new ModelTransformChangedEvent(transformMessage.objectId));
            }
        }

        /// <summary>
        /// Runs until stopped, waiting 0.05 s between passes, and each pass sends the live Unity
        /// transform of every entry with doSyncingOut set. SendObjectTransform changes only
        /// predictor contents, not the dictionary, so the foreach stays valid while it runs.
        /// </summary>
        IEnumerator GetAndSendLocalObjectTransform()
        {
            while (true)
            {
                forceSyncElapse += Time.deltaTime;

                foreach (KeyValuePair<string, RegisteredObjectData> pair in registeredIdToObjectDataList)
                {
                    string objectId = pair.Key;
                    RegisteredObjectData objectData = pair.Value;
                    bool forceSync = false;

                    if (objectData.doSyncingOut || forceSync)
                    {
                        tempObjTransform.position = objectData.targetObject.transform.position;
                        tempObjTransform.rotation = objectData.targetObject.transform.rotation;
                        tempObjTransform.scale = objectData.targetObject.transform.localScale;
                        
                        SendObjectTransform(objectId, tempObjTransform);
                    }
                }

                if (forceSyncElapse >= forceSyncTime)
                {
                    forceSyncElapse = 0f;
                }

                yield return tempWaitIntervals;
            }
        }
        #endregion
    }
}
