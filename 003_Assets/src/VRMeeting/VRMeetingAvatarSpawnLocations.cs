/*
 * Chooses where avatars spawn, using VRMeetingAvatarSpawnInfo entries that fall back to components
 * on the same object. The first call to GetFirstAvailableTransform builds one empty GameObject per
 * spawn info, at the same index, and each call returns one of their transforms. Owners get the
 * owner spawn point; everyone else gets the first point with no other user inside its radius on
 * the XZ plane, and guests skip owner points. When nothing fits, the last spawn object is used.
 * UpdateSpawnLocationTransforms copies edited positions and rotations back onto the objects
 * already built.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using VRMeeting;
using VRMeeting.NoneVR;
using VRMeeting.Users;

namespace VRMeeting
{
    public class VRMeetingAvatarSpawnLocations : MonoBehaviour
    {
        public enum SpawnLocationUser
        {
            Owner,
            Guest,
            DontCare
        }

        /// <summary>
        /// Lazily fills spawnInfos from components on this object when the serialized array is null
        /// or empty.
        /// </summary>
        public VRMeetingAvatarSpawnInfo[] SpawnInfos
        {
            get
            {
                // check fallback to get spawn infos if none exist
                if (spawnInfos == null || spawnInfos.Length == 0)
                {
                    spawnInfos = GetComponents<VRMeetingAvatarSpawnInfo>();

                    if (spawnInfos == null)
                    {
                        Debug.LogError(
                            "[VRMeetingAvatarSpawnLocations] Unable to find VRMeetingAvatarSpawnInfo, please check the scene has spawn locations or not.");
                    }
                }

                return spawnInfos;
            }
        }

        /// <summary>
        /// Serialized list of spawn points; index i also selects spawnInstances[i].
        /// </summary>
        [SerializeField] public VRMeetingAvatarSpawnInfo[] spawnInfos;
        /// <summary>
        /// Scene objects made from the spawn infos on the first lookup; stays null until then.
        /// </summary>
        [SerializeField] private VRMeetingAvatarSpawnInstances[] spawnInstances;

        private GameObject nonVrSpawnLocaltionObj;

        /// <summary>
        /// Applies the same fallback as SpawnInfos at load time, so that FindProperSpawnLocation,
        /// which reads the field directly, sees the components.
        /// </summary>
        private void Awake()
        {
            if (spawnInfos == null || spawnInfos.Length == 0)
            {
                spawnInfos = GetComponents<VRMeetingAvatarSpawnInfo>();
            }
        }


        /// <summary>
        /// Builds the spawn objects on the first call only, so later calls reuse the same
        /// transforms.
        /// </summary>
        public Transform GetFirstAvailableTransform(List<Vector3> otherUserPositions, SpawnLocationUser spawnLocationUser)
        {
            if (spawnInstances == null)
            {
                CreateSpawnInstances();
            }

            return FindProperSpawnLocation(otherUserPositions, spawnLocationUser);
        }

        /// <summary>
        /// Moves the existing spawn objects to the current positions and rotations in SpawnInfos;
        /// does nothing before the spawn objects exist.
        /// </summary>
        public void UpdateSpawnLocationTransforms()
        {
            Debug.Log("[VRMeetingAvatarSpawnLocations::UpdateSpawnLocationTransforms]");

            if (spawnInstances != null && SpawnInfos != null)
            {
                for (int i = 0; i < SpawnInfos.Length; ++i)
                {
                    if (spawnInstances[i] != null && SpawnInfos[i] != null)
                    {
                        spawnInstances[i].spawnGameObject.transform.position = SpawnInfos[i].avatarSpawnPosition;
                        spawnInstances[i].spawnGameObject.transform.rotation = SpawnInfos[i].avatarSpawnRotation;
                    }
                }
            }
        }

        /// <summary>
        /// Fallback spawn: the last spawn object or, when none exist, a new empty object at the
        /// origin named DefaultSpawnLocation.
        /// </summary>
        private Transform GetLastPostion()
        {
            if (spawnInstances == null || spawnInstances.Length == 0)
            {
                Debug.LogError(
                    "[VRMeetingAvatarSpawnLocations][GetLastPostion] spawnInstances is null or length is 0, please check the scene has spawn position or not.");
                GameObject tempspawnpos = new GameObject("DefaultSpawnLocation");
                return tempspawnpos.transform;
            }

            return spawnInstances[spawnInstances.Length - 1].spawnGameObject.transform;
        }

        private Transform FindProperSpawnLocation(List<Vector3> otherUserPositions, SpawnLocationUser spawnLocationUser)
        {
            // Owners take the first point flagged isOwnerSpawnPoint, or the first point when none
            // is flagged.
            if (spawnLocationUser == SpawnLocationUser.Owner)
            {
                for (int j = 0; j < spawnInfos.Length; ++j)
                {
                    if (spawnInfos[j].isOwnerSpawnPoint)
                    {
                        return spawnInstances[j].spawnGameObject.transform;
                    }
                }

                Debug.LogError(
                    "[VRMeetingAvatarSpawnLocations::FindProperSpawnLocation] No owner spawn point. Choose the 1st spawn point.");
                return spawnInstances[0].spawnGameObject.transform;
            }
            else if (otherUserPositions != null)
            {
                // Points are tried in array order, and the first one whose radius holds no other
                // user is chosen.
                for (int i = 0; i < spawnInfos.Length; ++i)
                {
                    if (spawnLocationUser == SpawnLocationUser.Guest && spawnInfos[i].isOwnerSpawnPoint)
                    {
                        continue;
                    }

                    float radius = spawnInfos[i].avatarSpawnRadius;
                    bool isAvailable = true;

                    for (int j = 0; j < otherUserPositions.Count; ++j)
                    {
                        Vector3 playerPos = otherUserPositions[j];
                        float xDist = otherUserPositions[j].x - spawnInfos[i].avatarSpawnPosition.x;
                        float zDist = otherUserPositions[j].z - spawnInfos[i].avatarSpawnPosition.z;

                        // Distance ignores height. Example: a user at (1, 5, 1) and a point at (0,
                        // 0, 0) are about 1.41 apart, so a radius of 2 blocks that point while a
                        // radius of 1.4 does not.
                        if (Mathf.Sqrt(xDist * xDist + zDist * zDist) < radius)
                        {
                            isAvailable = false;
                            break;
                        }
                    }

                    if (isAvailable)
                    {
                        return spawnInstances[i].spawnGameObject.transform;
                    }
                }
            }

            // Reached when no free point was found, or when a non-owner passes null positions.
            return GetLastPostion();
        }

        /// <summary>
        /// Creates one instance per spawn info in the same order, so indexes in the two arrays
        /// match.
        /// </summary>
        private void CreateSpawnInstances()
        {
            int MyRoomCounts = SpawnInfos.Length;
            spawnInstances = new VRMeetingAvatarSpawnInstances[MyRoomCounts];

            for (int i = 0; i < MyRoomCounts; ++i)
            {
                spawnInstances[i] = new VRMeetingAvatarSpawnInstances(SpawnInfos[i]);
            }
        }

        /// <summary>
        /// Runtime GameObject created for one spawn point.
        /// </summary>
        public class VRMeetingAvatarSpawnInstances
        {
            public GameObject spawnGameObject;
            public Collider spawnCollider;


            /// <summary>
            /// Creates a new scene object at the info's position and rotation; spawnCollider is not
            /// set here.
            /// </summary>
            public VRMeetingAvatarSpawnInstances(VRMeetingAvatarSpawnInfo info)
            {
                spawnGameObject = new GameObject("SpawnLocationObject");
                spawnGameObject.transform.position = info.avatarSpawnPosition;
                spawnGameObject.transform.rotation = info.avatarSpawnRotation;
            }
        }

        /// <summary>
        /// Builds once and caches a spawn object for non-VR users. It goes at the NoneVRAnchors rig
        /// position if one exists, else at a ClockCard's position flattened to height 0, else at
        /// the origin, and is then turned to face the world origin.
        /// </summary>
        private Transform GetNonVrSpawnLocation()
        {
            if (nonVrSpawnLocaltionObj == null)
            {
                nonVrSpawnLocaltionObj = new GameObject("nonVrSpawnLocation");
                nonVrSpawnLocaltionObj.transform.SetParent(transform);
                nonVrSpawnLocaltionObj.transform.position = Vector3.zero;

                var anchors = FindObjectOfType<NoneVRAnchors>();

                if (anchors != null)
                {
                    nonVrSpawnLocaltionObj.transform.position = anchors.SpawnNoneVRCameraRigTrans.position;
                }
                else
                {
                    var clockcard = FindObjectOfType<ClockCard>();

                    if (clockcard != null)
                    {
                        Vector3 pos = new Vector3(clockcard.transform.position.x, 0, clockcard.transform.position.z);
                        nonVrSpawnLocaltionObj.transform.position = pos;
                    }
                }

                nonVrSpawnLocaltionObj.transform.LookAt(Vector3.zero);
            }

            return nonVrSpawnLocaltionObj.transform;
        }
    }
}
