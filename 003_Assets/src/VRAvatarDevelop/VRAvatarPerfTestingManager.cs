using System.Collections.Generic;
using UnityEngine;
using VRAvatar;
using VRMeeting;
using VRMeeting.Table;

namespace VRAvatarDevelop
{
    /// <summary>
    /// Spawns copies of avatars in the room to measure the cost of many avatars (IK, meshes, IK frequency).
    /// </summary>
    public class VRAvatarPerfTestingManager : MonoBehaviour
    {
        public enum AvatarSource
        {
            // Copy of the local user's avatar
            SelfAvatar,
            // The prefabs set on this manager, in turn
            Prefab,
        }

        /// <summary>
        /// The last instance to wake becomes the one returned, and only that instance clears it on
        /// destroy.
        /// </summary>
        private static VRAvatarPerfTestingManager perfTestingManager;
        public static VRAvatarPerfTestingManager instance
        {
            get { return perfTestingManager; }
        }

        [SerializeField] private GameObject[] avatarPrefabs;
        [SerializeField] private float spacing = 1.0f;
        [SerializeField] private int avatarsPerRow = 5;

        private readonly List<GameObject> spawnedAvatars = new List<GameObject>();
        private readonly Dictionary<GameObject, AdaptiveIKFrequencyAdjuster> adjusters = new Dictionary<GameObject, AdaptiveIKFrequencyAdjuster>();
        private Vector3 spawnPosition = Vector3.zero;
        private Quaternion spawnRotation = Quaternion.identity;
        private int prefabIndex;

        private bool isSpawnAtSeats;
        private bool isEnableIK = true;
        private bool isShowMesh = true;
        private int ikFrequencyInFrameCount = 1;

        public bool IsSpawnAtSeats
        {
            get { return isSpawnAtSeats; }
            set { isSpawnAtSeats = value; }
        }

        public bool IsEnableIK
        {
            get { return isEnableIK; }
            set
            {
                isEnableIK = value;
                // Each of these setters reapplies settings to every spawned copy at once.
                // IsSpawnAtSeats does not; it only affects later spawns.
                ApplySettingsToAll();
            }
        }

        public bool IsShowMesh
        {
            get { return isShowMesh; }
            set
            {
                isShowMesh = value;
                ApplySettingsToAll();
            }
        }

        public int IKFrequencyInFrameCount
        {
            get { return ikFrequencyInFrameCount; }
            set
            {
                ikFrequencyInFrameCount = value;
                ApplySettingsToAll();
            }
        }

        private void Awake()
        {
            perfTestingManager = this;
        }

        private void OnDestroy()
        {
            // Copies are destroyed with the manager so they don't outlive it.
            foreach (GameObject avatarObj in spawnedAvatars)
            {
                if (avatarObj != null)
                {
                    Destroy(avatarObj);
                }
            }
            spawnedAvatars.Clear();
            adjusters.Clear();

            if (perfTestingManager == this)
            {
                perfTestingManager = null;
            }
        }

        public void SetSpawnAnchor(Vector3 position, Quaternion rotation)
        {
            spawnPosition = position;
            spawnRotation = rotation;
        }

        public void AddAvatar(AvatarSource source, bool isApplySettings, bool isLogPerformance)
        {
            GameObject original = GetOriginal(source);
            if (original == null)
            {
                Debug.LogError("[VRAvatarPerfTestingManager::AddAvatar] No avatar for source " + source);
                return;
            }

            Vector3 position;
            Quaternion rotation;
            // The slot index is the current count, so removing the last copy frees its slot for
            // the next spawn.
            GetSpawnPose(spawnedAvatars.Count, out position, out rotation);

            GameObject avatarObj = Instantiate(original, position, rotation);
            // The suffix is the index at spawn time, so names can repeat after removals.
            avatarObj.name = original.name + "_PerfTest_" + spawnedAvatars.Count;
            spawnedAvatars.Add(avatarObj);
            // The adjuster is registered before settings are applied so ApplySettings finds it in
            // adjusters.
            SetupIKFrequencyAdjuster(avatarObj);

            // Without this, a copy keeps the original's settings until the next property change
            // applies settings to all.
            if (isApplySettings)
            {
                ApplySettings(avatarObj);
            }

            if (isLogPerformance)
            {
                // smoothDeltaTime is averaged over recent frames, so it lags the newly added
                // avatar.
                Debug.Log(string.Format("[VRAvatarPerfTestingManager::AddAvatar] avatars: {0} frame time: {1:F2} ms", spawnedAvatars.Count, Time.smoothDeltaTime * 1000f));
            }
        }

        public void RemoveAvatar()
        {
            if (spawnedAvatars.Count == 0)
            {
                return;
            }

            GameObject avatarObj = spawnedAvatars[spawnedAvatars.Count - 1];
            spawnedAvatars.RemoveAt(spawnedAvatars.Count - 1);
            // The dictionary entry is dropped as well, so destroyed copies don't stay as keys.
            adjusters.Remove(avatarObj);
            if (avatarObj != null)
            {
                Destroy(avatarObj);
            }
        }

        private GameObject GetOriginal(AvatarSource source)
        {
            if (source == AvatarSource.SelfAvatar)
            {
                VRMeetingAvatar selfAvatar = VRMeetingAvatarManager.instance.SelfAvatar;
                // Null when there is no self avatar; AddAvatar then logs and spawns nothing.
                return selfAvatar != null ? selfAvatar.avatarObj : null;
            }

            if (avatarPrefabs == null || avatarPrefabs.Length == 0)
            {
                return null;
            }
            // Round robin across calls: with three prefabs, spawns use 0, 1, 2, 0, ...
            GameObject prefab = avatarPrefabs[prefabIndex % avatarPrefabs.Length];
            prefabIndex++;
            return prefab;
        }

        private void GetSpawnPose(int index, out Vector3 position, out Quaternion rotation)
        {
            if (isSpawnAtSeats)
            {
                // Free seats are found again on each spawn, and sorting by SeatIndex keeps their
                // order stable.
                List<TeleportableSeat> freeSeats = new List<TeleportableSeat>();
                foreach (TeleportableSeat seat in FindObjectsOfType<TeleportableSeat>())
                {
                    if (string.IsNullOrEmpty(seat.OccupiedUserId))
                    {
                        freeSeats.Add(seat);
                    }
                }
                freeSeats.Sort((a, b) => a.SeatIndex.CompareTo(b.SeatIndex));

                // Once index passes the number of free seats, the grid below is used with the same
                // index.
                if (index < freeSeats.Count)
                {
                    position = freeSeats[index].transform.position;
                    rotation = freeSeats[index].transform.rotation;
                    return;
                }
            }

            // Rows in front of the anchor, facing back to it
            int perRow = Mathf.Max(1, avatarsPerRow);
            // With 5 per row and spacing 1, index 7 is row 1, column 2, giving offset (0, 0, 2);
            // index 0 gives (-2, 0, 1).
            int row = index / perRow;
            int column = index % perRow;
            Vector3 offset = new Vector3((column - (perRow - 1) * 0.5f) * spacing, 0f, (row + 1) * spacing);
            position = spawnPosition + spawnRotation * offset;
            // The 180° turn about Y makes each copy face back toward the anchor.
            rotation = spawnRotation * Quaternion.Euler(0f, 180f, 0f);
        }

        // The copy's adjuster (if any) lost its avatar reference; set it again on the copy
        private void SetupIKFrequencyAdjuster(GameObject avatarObj)
        {
            VRAvatarController avatarController = avatarObj.GetComponent<VRAvatarController>();
            // Copies missing any IK part get no adjuster. ApplySettings then only switches their
            // IK on or off.
            if (avatarController == null || avatarController.Animator == null || avatarController.IkComponentExecutionOrder == null
                || avatarController.VrAvatarIK == null || avatarController.VrLookAtIK == null)
            {
                return;
            }

            AdaptiveIKFrequencyAdjuster adjuster = avatarObj.GetComponent<AdaptiveIKFrequencyAdjuster>();
            if (adjuster == null)
            {
                adjuster = avatarObj.AddComponent<AdaptiveIKFrequencyAdjuster>();
            }
            adjuster.SetAvatar(avatarController);
            adjusters[avatarObj] = adjuster;
        }

        private void ApplySettingsToAll()
        {
            foreach (GameObject avatarObj in spawnedAvatars)
            {
                if (avatarObj != null)
                {
                    ApplySettings(avatarObj);
                }
            }
        }

        private void ApplySettings(GameObject avatarObj)
        {
            VRAvatarController avatarController = avatarObj.GetComponent<VRAvatarController>();
            if (avatarController == null)
            {
                return;
            }

            // Meshes are hidden by forced culling; the objects stay active.
            avatarController.IsForceCullingAllMeshes = !isShowMesh;

            // IK frequency 0 keeps the IK off
            int frequency = isEnableIK ? ikFrequencyInFrameCount : 0;
            AdaptiveIKFrequencyAdjuster adjuster;
            if (adjusters.TryGetValue(avatarObj, out adjuster) && adjuster != null)
            {
                // Auto adjustment is turned off so the fixed test frequency is not overridden.
                adjuster.AutoAdjust = false;
                adjuster.IkFrequencyInFrameCount = frequency;
            }
            else if (avatarController.IkComponentExecutionOrder != null)
            {
                // Without an adjuster, only on or off applies; any frequency above zero just
                // enables IK.
                avatarController.IkComponentExecutionOrder.enabled = frequency > 0;
            }
        }
    }
}
