using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Multiplayer;

namespace VRMeeting
{
    /// <summary>
    /// Owns one shared visualizer that shows either the multiplayer RTT graph or the voice chat
    /// lost frame graph. The two are mutually exclusive: enabling one through its property disables
    /// the other.
    /// </summary>
    public class VRMeetingStatisticManager : MonoBehaviour
    {
        // Properties.
        [SerializeField]
        private GameObject statVisualizerPrefab;

        /// <summary>
        /// After the multiplayer RTT was enabled, the visualizer will update data by the following interval.
        /// The unit is second.
        /// </summary>
        [SerializeField]
        private float VisualizerMultiplayerServerRttUpdateInterval = 1f;

        /// <summary>
        /// The visualizer GameObject that will create from statVisualizerPrefab.
        /// </summary>
        private GameObject statVisualizerObject = null;

        /// <summary>
        /// The CommonComponent.ValueVisualizer for showing network statistic value graph data.
        /// </summary>
        private CommonComponent.ValueVisualizer statValueVisualizer = null;

        /// <summary>
        /// The VisualizerDescription component for show description and latest value.
        /// </summary>
        private CommonComponent.VisualizerDescription statValueVisualizerDescription = null;

        /// <summary>
        /// Which network stat will be shown by statVisualizer.
        /// The enum NetworkStatIndex is stored value index in statValueVisualizer.
        /// The enum NetworkStatIndex and the value index in statValueVisualizer should order and maintain
        /// follow the same order.
        /// </summary>
        private enum NetworkStatIndex
        {
            /// <summary>
            /// Both index enums share the visualizer's slots. Base is 0 in each, and
            /// MultiplayerServerRTT and LostFrame are both 1. Each Start clears slot 1 before
            /// filling it, so points from the other stat do not mix into the graph.
            /// </summary>
            Base = 0,
            MultiplayerServerRTT = 1,
            ContentServerPing = 2,
        }

        /// <summary>
        /// Flag that whether StatValueVisualizer is enabled for multiplayer server RTT.
        /// </summary>
        private bool enableNetworkStatVisualizer = false;

        /// <summary>
        /// The scale for mapping the network stat value to the visualizer.
        /// The value can be changed by each network type, since the value range is much different.
        /// </summary>
        private float networkStatValueResizeFactor = 0.0075f;

        /// <summary>
        /// Is the network stat visualizer enabled.
        /// </summary>
        public bool EnableNetworkStatVisualizer
        {
            get
            {
                return enableNetworkStatVisualizer;
            }
            set
            {
                enableNetworkStatVisualizer = value;

                if (enableNetworkStatVisualizer)
                {
                    // The other stat must be disabled before this one starts. Its Stop hides the
                    // visualizer object, so running it after Start would leave the graph hidden.
                    // This does not recurse, because the false branch never touches the other
                    // property.
                    EnableVoiceChatStatVisualizer = false;
                    StartNetworkStatVisualizer();
                }
                else
                {
                    StopNetworkStatVisualizer();
                }
            }
        }

        /// <summary>
        /// The interval of the voice chat lost frame data shown in the visualizer.
        /// The unit is second.
        /// </summary>
        [SerializeField]
        private float VisualizerVoiceChatLostFrameUpdateInterval = 1f;

        /// <summary>
        /// Which voice chat stat will be shown by statVisualizer.
        /// The enum VoiceChatStatIndex is stored value index in statValueVisualizer.
        /// The enum VoiceChatStatIndex and the value index in statValueVisualizer should order and maintain
        /// follow the same order.
        /// </summary>
        private enum VoiceChatStatIndex
        {
            Base = 0,
            LostFrame = 1,
        }


        /// <summary>
        /// Flag that whether StatValueVisualizer is enabled for voice chat stat.
        /// </summary>
        private bool enableVoiceChatStatVisualizer = false;

        /// <summary>
        /// The scale for mapping the voice chat stat value to the visualizer.
        /// The value can be changed by each voice chat stat type, since the value range is much different.
        /// </summary>
        private float voiceChatValueResizeFactor = 0.05f;

        /// <summary>
        /// Is the voice chat stat visualizer enabled.
        /// </summary>
        public bool EnableVoiceChatStatVisualizer
        {
            get
            {
                return enableVoiceChatStatVisualizer;
            }
            set
            {
                enableVoiceChatStatVisualizer = value;

                if (enableVoiceChatStatVisualizer)
                {
                    // Same order as in the network setter: the other stat's Stop deactivates the
                    // shared visualizer, so it runs before Start activates it again.
                    EnableNetworkStatVisualizer = false;
                    StartVoiceChatStatVisualizer();
                }
                else
                {
                    StopVoiceChatStatVisualizer();
                }
            }
        }

        // Handle singleton.
        private static VRMeetingStatisticManager statisticManager;
        /// <summary>
        /// Looks the manager up lazily and caches it. Unity's null check also treats a destroyed
        /// instance as missing, which triggers a new lookup. Returns null, with an error log, when
        /// none is in the scene.
        /// </summary>
        public static VRMeetingStatisticManager instance
        {
            get
            {
                if (!statisticManager)
                {
                    statisticManager = FindObjectOfType(typeof(VRMeetingStatisticManager)) as VRMeetingStatisticManager;

                    if (!statisticManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingStatisticManager script on a GameObject in your scene.");
                    }
                }

                return statisticManager;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            Debug.LogError("[VRMeetingStatisticManager] start to get monitor criteria...");

            // Get monitor criteria from server.
            WebServiceBulletinHelper helper = new WebServiceBulletinHelper();
            // The request is asynchronous. criteriaSet stays null until OnGetAppMonitorCriteria
            // receives a success code.
            helper.GetAppMonitorCriteria(OnGetAppMonitorCriteria);
        }

        void OnDestroy()
        {
            // Stops the repeating RTT update so it does not fire on a destroyed object.
            CancelInvoke();
        }

        /// <summary>
        /// Called when the visualizer of multiplayer network statistic is enabled.
        /// </summary>
        private void StartNetworkStatVisualizer()
        {
            PrepareStatValueVisualizer();
            StartMultiplayerServerRtt();
        }

        /// <summary>
        /// Called when the visualizer of multiplayer network statistic is disabled.
        /// </summary>
        private void StopNetworkStatVisualizer()
        {
            StopMultiplayerServerRtt();
        }

        /// <summary>
        /// Called to prepare the statValueVisualizer when the visualizer is enabled.
        /// </summary>
        private void PrepareStatValueVisualizer()
        {
            // The visualizer is created only once and reused by both stats, so the 200 zero points
            // go into slot Base only on first creation.
            if (statValueVisualizer == null)
            {
                statVisualizerObject = UnityEngine.Object.Instantiate(statVisualizerPrefab);
                // Parented under this manager, so it is destroyed together with it.
                statVisualizerObject.transform.SetParent(this.transform);
                statValueVisualizer = statVisualizerObject.GetComponent<CommonComponent.ValueVisualizer>();
                for(int i = 0; i < 200; ++i)
                {
                    statValueVisualizer.PushPoint((int)NetworkStatIndex.Base, 0);
                }
                statValueVisualizerDescription = statVisualizerObject.GetComponent<CommonComponent.VisualizerDescription>();
            }
        }

        /// <summary>
        /// Called to register to multiplayer RTT data change and start the statValueVisualizer.
        /// </summary>
        private void StartMultiplayerServerRtt()
        {
            statVisualizerObject.SetActive(true);
            // Set on every start because the shared visualizer keeps whichever factor was set
            // last, and RTT and lost frames differ in range.
            statValueVisualizer.valueResizeFactor = networkStatValueResizeFactor;
            statValueVisualizer.ClearPoint((int)NetworkStatIndex.MultiplayerServerRTT);

            // Get initial data and show in the statValueVisualizer.
            if (VRMeetingNetworkStatisticManager.instance != null)
            {
                // Seeds the graph with existing history before periodic updates begin. If the
                // network statistic manager is missing, the graph is shown empty and no update is
                // scheduled.
                foreach (int ping in VRMeetingNetworkStatisticManager.instance.GetMultiplayerServerRttData())
                {
                    statValueVisualizer.PushPoint((int)NetworkStatIndex.MultiplayerServerRTT, ping);
                }

                // Start update network stat periodically.
                InvokeRepeating("UpdateMultiplayerServerRtt",
                    VisualizerMultiplayerServerRttUpdateInterval,
                    VisualizerMultiplayerServerRttUpdateInterval);
            }
        }

        /// <summary>
        /// Called to unregister to multiplayer RTT data change and stop the statValueVisualizer.
        /// </summary>
        private void StopMultiplayerServerRtt()
        {
            // Stop to update network stat periodically.
            CancelInvoke("UpdateMultiplayerServerRtt");

            if (statValueVisualizer != null)
            {
                // Stop can run before any Start, for example when the other stat is enabled first.
                // In that case the visualizer has not been created yet.
                statValueVisualizer.ClearPoint((int)NetworkStatIndex.MultiplayerServerRTT);
                statValueVisualizerDescription.UpdateInformationText(string.Empty, string.Empty);
                statVisualizerObject.SetActive(false);
            }
        }

        /// <summary>
        /// Called to get latest multiplayer RTT data and show in the visualizer.
        /// </summary>
        private void UpdateMultiplayerServerRtt()
        {
            // Called by name through InvokeRepeating and CancelInvoke. Renaming the method breaks
            // both without a compile error. The first call comes one interval after start.
            int ping = VRMeetingNetworkStatisticManager.instance.GetMultiplayerServerRtt();

            statValueVisualizer.PushPoint((int)NetworkStatIndex.MultiplayerServerRTT, ping);
            statValueVisualizerDescription.UpdateInformationText("Round trip time of Photon", ping.ToString() + " ms");
        }

        /// <summary>
        /// Called when the visualizer of voice chat statistic is enabled.
        /// </summary>
        private void StartVoiceChatStatVisualizer()
        {
            PrepareStatValueVisualizer();
            StartVoiceChatLostFrame();
        }

        /// <summary>
        /// Called when the visualizer of voice chat statistic is disabled.
        /// </summary>
        private void StopVoiceChatStatVisualizer()
        {
            StopVoiceChatLostFrame();
        }

        /// <summary>
        /// Called to register to voice chat lost frame data change and start the statValueVisualizer.
        /// </summary>
        private void StartVoiceChatLostFrame()
        {
            statVisualizerObject.SetActive(true);
            statValueVisualizer.valueResizeFactor = voiceChatValueResizeFactor;
            statValueVisualizer.ClearPoint((int)VoiceChatStatIndex.LostFrame);

            // Get initial data and show in the statValueVisualizer.
            if (VRMeetingVoiceChatStatistics.instance)
            {
                // Unlike RTT, lost frames are pushed by the statistics callback, not polled. The
                // update interval field only appears in the label text.
                foreach (int lostFrame in VRMeetingVoiceChatStatistics.instance.GetLostFrameData())
                {
                    statValueVisualizer.PushPoint((int)VoiceChatStatIndex.LostFrame, lostFrame);
                }

                // Start get data callback from VRMeetingVoiceChatStatistics.
                VRMeetingVoiceChatStatistics.instance.lostFrameUpdatedCallback += UpdateVoiceChatLostFrame;
            }
        }

        /// <summary>
        /// Called to unregister to voice chat lost frame data change and stop the statValueVisualizer.
        /// </summary>
        private void StopVoiceChatLostFrame()
        {
            if (statValueVisualizer != null)
            {
                statValueVisualizer.ClearPoint((int)VoiceChatStatIndex.LostFrame);
                statValueVisualizerDescription.UpdateInformationText(string.Empty, string.Empty);
                statVisualizerObject.SetActive(false);
            }

            // Stop get data callback from VRMeetingVoiceChatStatistics.
            if (VRMeetingVoiceChatStatistics.instance != null)
            {
                // Removing a handler that was never added leaves the delegate unchanged, so this
                // is harmless when the stat was never started.
                VRMeetingVoiceChatStatistics.instance.lostFrameUpdatedCallback -= UpdateVoiceChatLostFrame;
            }
        }

        /// <summary>
        /// Called to get latest voice chat lost frame data and show in the visualizer.
        /// With the way that without parameter, it will get the current value from the VRMeetingVoiceChatStatistics.
        /// </summary>
        private void UpdateVoiceChatLostFrame()
        {
            int lostFrame = VRMeetingVoiceChatStatistics.instance.GetCurrentLostFrame();

            statValueVisualizer.PushPoint((int)VoiceChatStatIndex.LostFrame, lostFrame);
            statValueVisualizerDescription.UpdateInformationText("Lost frames per " + VisualizerVoiceChatLostFrameUpdateInterval +  " second", lostFrame.ToString());
        }

        /// <summary>
        /// This overload is actually the call back from VRMeetingVoiceChatStatistics for lost frame update.
        /// Therefore, we can triggered to update for the lost frame updates each time.
        /// </summary>
        private void UpdateVoiceChatLostFrame(int lostFrames)
        {
            // Runs only while subscribed, and subscription happens only after
            // PrepareStatValueVisualizer has created the visualizer.
            statValueVisualizer.PushPoint((int)VoiceChatStatIndex.LostFrame, lostFrames);
            statValueVisualizerDescription.UpdateInformationText("Lost frames per " + VisualizerVoiceChatLostFrameUpdateInterval + " second", lostFrames.ToString());
        }

        /// <summary>
        /// App monitor criteria call back, this will triggered at initial.
        /// </summary>
        private void OnGetAppMonitorCriteria(CommonComponent.AccountBaseResult resultCallBack)
        {
            // A result code of 1 is treated as success. Any other code only logs and leaves
            // criteriaSet as it was.
            if (resultCallBack.nResultCode != 1)
            {
                Debug.LogError("[VRMeetingStatisticManager:OnGetAppMonitorCriteria]: Fail");
            }
            else
            {
                Debug.LogFormat("[VRMeetingStatisticManager:OnGetAppMonitorCriteria]: OK");

                criteriaSet = resultCallBack.GetResultObject() as Dictionary<string, NetworkMonitorCriteria>;

                foreach (var item in criteriaSet)
                {
                    Debug.LogFormat("[VRMeetingStatisticManager:OnGetAppMonitorCriteria]: {0}, {1}", item.Key, item.Value.ToString());
                    // One event per criteria key, so listeners get each entry separately.
                    CommonComponent.EventBus.TriggerEvent<GetMonitorCriteriaEvent>(new GetMonitorCriteriaEvent(item.Key, item.Value));
                }
            }
        }

        /// <summary>
        /// Data get from server, the criteria set.
        /// </summary>
        private Dictionary<string, NetworkMonitorCriteria> criteriaSet;

        /// <summary>
        /// Get specific network monitor item's criteria.
        /// </summary>
        public NetworkMonitorCriteria GetMonitorItemCreteria(string szKey)
        {
            NetworkMonitorCriteria returnObj = null;


            // While no criteria set has arrived, each call sends another request and returns null.
            // The reply comes later through OnGetAppMonitorCriteria.
            if (criteriaSet != null)
            {
                try
                {
                    // TryGetValue throws on a null key. The catch logs it and the method returns
                    // null.
                    criteriaSet.TryGetValue(szKey, out returnObj);
                }
                catch
                {
                    Debug.LogError("[VRMeetingStatisticManager:GetMonitorItemCreteria]: Fail");
                }
            }
            else
            {
                Debug.LogWarningFormat("[VRMeetingStatisticManager:GetMonitorItemCreteria] No criteria set, try get from server again..");

                // Get monitor criteria from server.
                WebServiceBulletinHelper helper = new WebServiceBulletinHelper();
                helper.GetAppMonitorCriteria(OnGetAppMonitorCriteria);
            }

            if (returnObj != null)
            {
                Debug.LogFormat("[VRMeetingStatisticManager:GetMonitorItemCreteria] {0}", returnObj.ToString());
            }
            else
            {
                Debug.LogWarningFormat("[VRMeetingStatisticManager:GetMonitorItemCreteria] No criteria set.");
            }

            return returnObj;
        }
    }

    #region Event
    /// <summary>
    /// Payload for one criteria entry. The key is passed as type, and both fields are fixed at
    /// construction.
    /// </summary>
    public class GetMonitorCriteriaEvent
    {
        public readonly string type;
        public readonly NetworkMonitorCriteria criteria;
        public GetMonitorCriteriaEvent(string type, NetworkMonitorCriteria nmCriteria)
        {
            this.type = type;
            this.criteria = nmCriteria;
        }
    }

    #endregion Event
}
