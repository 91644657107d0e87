/*
 * Adds two optional volume histories to the base voice chat statistics: one for each speaking
 * remote user and one for the local audio listener. Speaking, stopped and left events keep a map
 * from player id to that player's audio source. Repeating invokes sample each history once per
 * second while statistics run. Each history keeps at most 120 timestamped samples, so about the
 * last two minutes. Dump methods write the histories to the log. Stopping unsubscribes from the
 * events, cancels sampling and clears everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using CommonComponent.VoiceChat.Statistics;
using VRMeeting.Events.VoiceChat;

namespace VRMeeting
{
    public class VRMeetingVoiceChatStatistics : VoiceChatStatistics
    {
        /// <summary>
        /// Seconds between samples of the speaking users' volumes.
        /// </summary>
        private float queryOtherUserVolumeInterval = 1;

        /// <summary>
        /// Both flags are read when statistics start, so changing them later does not start or stop
        /// sampling until the next start.
        /// </summary>
        public bool otherUserVolumeStatistic = false;
        /// <summary>
        /// Player id to the audio source of a remote user who is currently speaking.
        /// </summary>
        private Dictionary<string, AudioSource> speakingUsers = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Per-player sample history, filled by DetectVolumeOfUser and capped at queueVolumeNum
        /// entries.
        /// </summary>
        private Dictionary<string, Queue<VolumeData>> volumeDictionaryQueue = new Dictionary<string, Queue<VolumeData>>();
        [Serializable]
        private struct VolumeData
        {
            public string time;
            public float volume;

            public VolumeData(string time, float volume)
            {
                this.time = time;
                this.volume = volume;
            }
        }

        /// <summary>
        /// Cap shared by every history; at one sample per second, 120 entries cover about two
        /// minutes.
        /// </summary>
        private int queueVolumeNum = 120;

        //*** Audio listener volume variables ***//
        private float queryAudioListenerVolumeInterval = 1;
        public bool audioListenerVolumeStatistic = false;
        private AudioListener audioListener = null;
        private Queue<VolumeData> audioListenerVolumeQueue = new Queue<VolumeData>();

        private static VRMeetingVoiceChatStatistics vRMeetingVoiceChatStatistics;
        public static VRMeetingVoiceChatStatistics instance
        {
            get
            {
                // Unity's object test also treats a destroyed instance as missing, so a new search
                // runs after the cached object is destroyed; the result can still be null, with a
                // warning.
                if (!vRMeetingVoiceChatStatistics)
                {
                    vRMeetingVoiceChatStatistics = FindObjectOfType(typeof(VRMeetingVoiceChatStatistics)) as VRMeetingVoiceChatStatistics;
                    if (!vRMeetingVoiceChatStatistics)
                    {
                        Debug.LogWarning("[VRMeetingVoiceChatStatistics] There need to be one active VRMeetingVoiceChatStatistics script on a GameObject in your scene.");
                    }
                }
                return vRMeetingVoiceChatStatistics;
            }
        }


        protected override void StartCustomStatistics()
        {
            if (otherUserVolumeStatistic)
            {
                StartUserVolumeStatistics();
            }

            if (audioListenerVolumeStatistic)
            {
                StartAudioListenerVolumeStatistics();
            }

            // The handlers are registered even when both statistics are off, but they return early
            // in that case.
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerLeftSessionEvent>(OnOtherPlayerLeftVoiceChatSession);
        }

        protected override void StopCustomStatistics()
        {
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerLeftSessionEvent>(OnOtherPlayerLeftVoiceChatSession);

            // Cleared before sampling stops, so a start after a stop begins with no speakers.
            speakingUsers.Clear();

            StopUserVolumeStatistics();
            StopAudioListenerVolumeStatistics();
        }

        protected override void DumpCustomStatistics()
        {
            if (otherUserVolumeStatistic)
            {
                DumpVolumeStatistics();
            }

            if (audioListenerVolumeStatistic)
            {
                DumpVolumeOfAudioListener();
            }
        }

        private void StartUserVolumeStatistics()
        {
            // Invoked by method name, so renaming DetectVolumeOfUser would silently stop sampling.
            InvokeRepeating("DetectVolumeOfUser", 0, queryOtherUserVolumeInterval);
        }

        private void StopUserVolumeStatistics()
        {
            CancelInvoke("DetectVolumeOfUser");
            if (volumeDictionaryQueue.Count > 0)
            {
                foreach (var timeQueue in volumeDictionaryQueue)
                {
                    timeQueue.Value?.Clear();
                }
                volumeDictionaryQueue.Clear();
            }
        }

        //*** Add speaker to speakingUser list ***
        private void OnOtherPlayerStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            if (!otherUserVolumeStatistic && !audioListenerVolumeStatistic)
            {
                return;
            }

            // A repeated start event for the same player replaces the stored audio source instead
            // of adding a second entry.
            if (speakingUsers.ContainsKey(theEvent.playerId))
            {
                speakingUsers[theEvent.playerId] = theEvent.audioSource;
            }
            else
            {
                speakingUsers.Add(theEvent.playerId, theEvent.audioSource);
            }
        }

        private void OnOtherPlayerStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            if (!otherUserVolumeStatistic && !audioListenerVolumeStatistic)
            {
                return;
            }

            // Stop and leave events both remove the player; an id not in the map is ignored.
            if (speakingUsers.ContainsKey(theEvent.playerId))
            {
                speakingUsers.Remove(theEvent.playerId);
            }
        }

        private void OnOtherPlayerLeftVoiceChatSession(VoiceChatOtherPlayerLeftSessionEvent theEvent)
        {
            if (!otherUserVolumeStatistic && !audioListenerVolumeStatistic)
            {
                return;
            }

            if (speakingUsers.ContainsKey(theEvent.playerId))
            {
                speakingUsers.Remove(theEvent.playerId);
            }
        }

        //*** Record volume of voice chat speaking users ***
        private void DetectVolumeOfUser()
        {
            // Users with no audio source, or whose averaged volume equals the base class's error
            // value, get no sample this round.
            foreach (KeyValuePair<string, AudioSource> speakingUser in speakingUsers)
            {
                if (speakingUser.Value != null)
                {
                    float averageVolume = GetAveragedVolume(speakingUser.Value);
                    if (averageVolume != errorVolumeDb)
                    {
                        VolumeData data = new VolumeData(System.DateTime.Now.ToString("HH:mm:ss"), averageVolume);

                        // A new player gets an empty queue; an existing full queue drops its
                        // oldest sample first. Example: at 120 samples one is dequeued to 119,
                        // then the new sample brings it back to 120.
                        if (!volumeDictionaryQueue.ContainsKey(speakingUser.Key))
                        {
                            volumeDictionaryQueue.Add(speakingUser.Key, new Queue<VolumeData>());
                        }
                        else
                        {
                            if (volumeDictionaryQueue[speakingUser.Key].Count >= queueVolumeNum)
                            {
                                volumeDictionaryQueue[speakingUser.Key].Dequeue();
                            }
                        }
                        volumeDictionaryQueue[speakingUser.Key].Enqueue(data);
                    }
                }
            }
        }

        //*** Dump volume of voice chat speaking users ***
        public void DumpVolumeStatistics()
        {
            string resultString = "";
            resultString += "[VRMeetingVoiceChatStatistics][DumpVolumeStatistics] User voice volume statistics. Time stamp: " + System.DateTime.Now.ToString() + "\r\n";

            // Each user becomes one "User ID" line followed by one line of "  HH:mm:ss|volume"
            // entries.
            foreach (KeyValuePair<string, Queue<VolumeData>> timeQueue in volumeDictionaryQueue)
            {
                resultString += "User ID: " + timeQueue.Key + "\r\n";
                foreach (VolumeData volumeData in timeQueue.Value)
                {
                    resultString += "  " + volumeData.time + "|" + volumeData.volume;
                }
                resultString += "\r\n";
            }
            Debug.Log(resultString);
        }

        private void StartAudioListenerVolumeStatistics()
        {
            // Invoked by method name, like the user sampling above.
            InvokeRepeating("DetectVolumeOfAudioListener", 0, queryAudioListenerVolumeInterval);
        }

        private void StopAudioListenerVolumeStatistics()
        {
            CancelInvoke("DetectVolumeOfAudioListener");
            if (audioListenerVolumeQueue.Count > 0)
            {
                audioListenerVolumeQueue.Clear();
            }
        }

        private void DetectVolumeOfAudioListener()
        {
            if (speakingUsers != null)
            {
                // The listener is sampled only while at least one remote user is speaking, so
                // silent periods add no entries.
                if (speakingUsers.Count > 0)
                {
                    float averageVolume = GetAveragedAudioListenerVolume();
                    if (averageVolume != errorVolumeDb)
                    {
                        VolumeData volumeData = new VolumeData(System.DateTime.Now.ToString("HH:mm:ss"), averageVolume);

                        // Same cap as the per-user queues: the oldest sample is dropped once 120
                        // are stored.
                        if (audioListenerVolumeQueue.Count >= queueVolumeNum)
                        {
                            audioListenerVolumeQueue.Dequeue();
                        }
                        audioListenerVolumeQueue.Enqueue(volumeData);
                    }
                }
            }
        }

        //*** Dump volume of AudioListener ***
        public void DumpVolumeOfAudioListener()
        {
            string resultString = "";
            resultString += "[VRMeetingVoiceChatStatistics][DumpVolumeOfAudioListener] Audio listener volume statistics. Time stamp: " + System.DateTime.Now.ToString() + "\r\n";

            // All listener samples are written on one line after the header.
            foreach (VolumeData volumeData in audioListenerVolumeQueue)
            {
                resultString += "  " + volumeData.time + "|" + volumeData.volume;
            }
            resultString += "\r\n";
            Debug.Log(resultString);
        }
    }
}
