/*
 * Picks teleportable floor spots around a center for a list of users and sends each user a spot
 * and facing through the multiplayer manager. When a received summon names the local user, it
 * waits AutoTeleportDelayTime seconds before raising SummonToTeleportEvent.
 * RequestToSummonUserEvent leads to SummonUsers, which gets spots from FindValidPositions. That
 * method raycasts over a 7×7 offset grid and skips ground near other players. The static
 * SeparateGroup path shuffles online users into groups, pairs each group with a scene subregion,
 * searches it for a center with enough spots and raises RequestToSummonUserEvent.
 * currentValidPositionList keeps the latest search for OnDrawGizmos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using CommonComponent;
using VRMeeting.Multiplayer;
using VRMeeting.RoomSubregion;
using VRMeeting.Teleport;
using VRMeeting.Users;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.GroupTeleportSummon
{
    public class GroupTeleportSummonDevice : MonoBehaviour
    {
        private static readonly string TAG = "GroupTeleportSummonDevice";

        /// <summary>
        /// Seconds between accepting a summon and the teleport event; it is public and static, so a
        /// change applies to every instance from the next wait on.
        /// </summary>
        public static int AutoTeleportDelayTime = 5;

        /// <summary>
        /// Result of the latest SummonUsers search, kept after the call so OnDrawGizmos can show
        /// it.
        /// </summary>
        private List<Vector3> currentValidPositionList;
        private IEnumerator delayAutoTeleportCoroutine;

        /// <summary>
        /// True from accepting a summon until DelayAutoTeleport fires; while it is set, further
        /// summons for this user are ignored rather than queued.
        /// </summary>
        private bool isSelfWaitingToAutoTeleport;

        /// <summary>
        /// 49 offsets covering a 7×7 grid from -3 to 3 on both axes, ordered ring by ring outward
        /// from (0,0), so nearer spots are tried first. x runs along the flattened right vector and
        /// y along the flattened forward vector, in units of spotDistance.
        /// </summary>
        private static Vector2[] summonSpots = new Vector2[]
        {
            new Vector2(0,0),
            new Vector2(0,1),
            new Vector2(1,0),
            new Vector2(0,-1),

            new Vector2(-1,0),
            new Vector2(-1,1),
            new Vector2(1,1),
            new Vector2(1,-1),
            new Vector2(-1,-1),

            new Vector2(-2,-1),
            new Vector2(-2,0),
            new Vector2(-2,1),
            new Vector2(-2,2),

            new Vector2(-1,2),
            new Vector2(0,2),
            new Vector2(1,2),

            new Vector2(2,2),
            new Vector2(2,1),
            new Vector2(2,0),
            new Vector2(2,-1),
            new Vector2(2,-2),

            new Vector2(1,-2),
            new Vector2(0,-2),
            new Vector2(-1,-2),
            new Vector2(-2,-2),

            new Vector2(-3,-2),
            new Vector2(-3,-1),
            new Vector2(-3,0),
            new Vector2(-3,1),
            new Vector2(-3,2),
            new Vector2(-3,3),

            new Vector2(-2,3),
            new Vector2(-1,3),
            new Vector2(0,3),
            new Vector2(1,3),
            new Vector2(2,3),

            new Vector2(3,3),
            new Vector2(3,2),
            new Vector2(3,1),
            new Vector2(3,0),
            new Vector2(3,-1),
            new Vector2(3,-2),
            new Vector2(3,-3),

            new Vector2(2,-3),
            new Vector2(1,-3),
            new Vector2(0,-3),
            new Vector2(-1,-3),
            new Vector2(-2,-3),
            new Vector2(-3,-3)

        };

        /// <summary>
        /// Grid spacing in world units; half of it, 0.6, is also the radius within which another
        /// player blocks a spot.
        /// </summary>
        private static float spotDistance = 1.2f;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<RequestToSummonUserEvent>(OnRequestToSummonUsers);
            EventBus.StartListeningEvent<OtherPlayerSummonEvent>(OnOtherPlayerSummon);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<RequestToSummonUserEvent>(OnRequestToSummonUsers);
            EventBus.StopListeningEvent<OtherPlayerSummonEvent>(OnOtherPlayerSummon);
        }

        private void OnDrawGizmos()
        {
            if (currentValidPositionList == null)
            {
                return;
            }

            Gizmos.color = Color.yellow;
            float currentSize = 0.1f;
            // Cube size shrinks 0.1, 0.08, 0.06, 0.04, then stays at 0.02, so the first positions,
            // which go to the first users, stand out.
            for (int i = 0; i < currentValidPositionList.Count; i++)
            {
                Gizmos.DrawCube(currentValidPositionList[i], Vector3.one * currentSize);
                currentSize = Mathf.Max(0.02f, currentSize - 0.02f);
            }
        }

        private void OnRequestToSummonUsers(RequestToSummonUserEvent theEvent)
        {
            Debug.Log("[GroupTeleportSummonDevice::OnRequestToSummonUsers]");
            SummonUsers(theEvent.targetUserList, theEvent.targetPosition, theEvent.subregion);
        }

        private void OnOtherPlayerSummon(OtherPlayerSummonEvent theEvent)
        {
            bool isSummonMe = false;
            Vector3 targetPosition = Vector3.zero;
            Vector3 targetRotation = Vector3.zero;
            // The lists are parallel: the first index whose id equals the local user's id selects
            // the position and rotation at that same index.
            for (int i = 0; i < theEvent.TargetUserIdList.Count; i++)
            {
                if (theEvent.TargetUserIdList[i] == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    isSummonMe = true;
                    targetPosition = theEvent.PositionList[i];
                    targetRotation = theEvent.RotationList[i];
                    break;
                }
            }

            if (isSummonMe)
            {
                Debug.Log(string.Format("[GroupTeleportSummonDevice::OnOtherPlayerSummon] Summon me! Position: {0}, rotation: {1}", targetPosition, targetRotation));
                if (isSelfWaitingToAutoTeleport)
                {
                    Debug.Log(string.Format("[GroupTeleportSummonDevice::OnOtherPlayerSummon] I'm still waiting to auto teleport. Ignore this summon! Position: {0}, rotation: {1}", targetPosition, targetRotation));
                    return;
                }
                isSelfWaitingToAutoTeleport = true;
                if (delayAutoTeleportCoroutine != null)
                {
                    StopCoroutine(delayAutoTeleportCoroutine);
                }
                delayAutoTeleportCoroutine = DelayAutoTeleport(targetPosition, targetRotation);
                // Listeners learn of the pending teleport before the wait starts, with the sender
                // id and the separate-group flag from the message.
                EventBus.TriggerEvent(new SummonStartWaitTeleportEvent(theEvent.senderPlayerId, targetPosition, targetRotation, theEvent.IsSeparateGroup));
                StartCoroutine(delayAutoTeleportCoroutine);
            }
        }

        private IEnumerator DelayAutoTeleport(Vector3 targetPosition, Vector3 targetRotation)
        {
            yield return (new WaitForSeconds(AutoTeleportDelayTime));
            // Position and Euler rotation are sent as six floats; GroupTeleportScreenFadingDevice
            // listens for this event to fade the screen.
            EventBus.TriggerEvent(new SummonToTeleportEvent(targetPosition.x, targetPosition.y, targetPosition.z, targetRotation.x, targetRotation.y, targetRotation.z));
            isSelfWaitingToAutoTeleport = false;
        }

        private void SummonUsers(List<string> targetUserList, Vector3? center=null, ISubregion subregion=null)
        {
            Debug.Log("[GroupTeleportSummonDevice::OnRequestToSummonUsers] Try to summon users.");
            if (targetUserList == null || targetUserList.Count == 0)
            {
                Debug.Log("[GroupTeleportSummonDevice::OnRequestToSummonUsers] There is no any user. Ignore");
                return;
            }

            // Stored in the field before the empty check, so gizmos show the latest search even
            // when the summon is dropped.
            currentValidPositionList = FindValidPositions(targetUserList, center, subregion);
            if (currentValidPositionList == null || currentValidPositionList.Count == 0)
            {
                Debug.Log("[GroupTeleportSummonDevice::OnRequestToSummonUsers] There is no any valid positions for summoning. Ignore");
                return;
            }

            var tempSupporter = new GameObject("TempSupporter");
            // With no center given, users face the summoner's head position.
            var centerCalculated = center ?? VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            List<string> userIdListForSummon = new List<string>();
            List<Vector3> positionListForSummon = new List<Vector3>();
            List<Vector3> rotationListForSummon = new List<Vector3>();
            for (int i = 0; i < targetUserList.Count; i++)
            {
                // Positions are handed out by index modulo their count: with 3 users and 2 valid
                // positions, the third user gets the first position again.
                var position = currentValidPositionList[i % currentValidPositionList.Count];
                var userId = targetUserList[i];

                tempSupporter.transform.position = position;
                // Lowering the look target to the spot's height keeps the facing to yaw only, so
                // LookAt adds no pitch.
                centerCalculated.y = position.y;
                tempSupporter.transform.LookAt(centerCalculated);
                var rotation = tempSupporter.transform.rotation.eulerAngles;

                Debug.Log(string.Format("[GroupTeleportSummonDevice::OnRequestToSummonUsers] Summon user id: {0}, position: {1}, rotation: {2} center:{3}", userId, position, rotation, center));
                userIdListForSummon.Add(userId);
                positionListForSummon.Add(position);
                rotationListForSummon.Add(rotation);
            }

            // The last argument is true only when an explicit center was given, which the
            // SeparateGroup path always does.
            VRMeetingMultiplayerManager.instance.SendGroupTeleportSummonForSingleUserMessage(userIdListForSummon, positionListForSummon, rotationListForSummon, (center != null));
            Destroy(tempSupporter);
        }

        /// <summary>
        /// Runs the full search and returns how many spots it found; SeparateGroup uses it to check
        /// whether a candidate center fits a group.
        /// </summary>
        public static int CalculateValidPositionNumber(List<string> targetUserIdList, Vector3? center=null, ISubregion subregion=null)
        {
            return FindValidPositions(targetUserIdList, center, subregion).Count;
        }

        private static List<Vector3> FindValidPositions(List<string> targetUserIdList, Vector3? center=null, ISubregion subregion=null)
        {
            List<Vector3> validPositionList = new List<Vector3>();

            // Calculate spawn directions
            var A = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            if (center != null)
            {
                A = (Vector3)center;
            }
            // Forward and right lose their vertical part and are renormalized, so the grid lies
            // flat even when the head is tilted. With an explicit center only the origin moves;
            // the orientation still comes from the local head.
            Vector3 V = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            V.y = 0;
            V.Normalize();
            Vector3 H = VRSystem.instance.HmdManager.CameraHeadObj.transform.right;
            H.y = 0;
            H.Normalize();

            // Dictionary.Add throws ArgumentException if the id list holds a duplicate.
            Dictionary<string, bool> targetUserMap = new Dictionary<string, bool>();
            for (int i = 0; i < targetUserIdList.Count; i++)
            {
                targetUserMap.Add(targetUserIdList[i], true);
            }

            var onlineAllUserInfoList = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            var allOnlinePlayerPositionMap = new Dictionary<string, Vector3>();
            for (int i = 0; i < onlineAllUserInfoList.Length; i++)
            {
                var userId = onlineAllUserInfoList[i].Profile.Id;
                // Every online user's pose is looked up, including target users, who are skipped
                // later in the occupancy check.
                VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerSourceDataPose(userId, out _, out var position, out var _);
                allOnlinePlayerPositionMap.Add(userId, position);
            }

            var teleportableObjLayer = 1 << LayerMask.NameToLayer("Teleport");

            // Try to find valid positions
            for (int i = 1; i < summonSpots.Length; i++){
                var spot = summonSpots[i];
                // Spot (2,-1), for example, lands 2.4 right of the origin and 1.2 behind it. The
                // loop starts at index 1, so the origin (0,0) itself is never offered.
                var targetPosition = A + spotDistance * (H * spot.x) + spotDistance * (V * spot.y);
                // The subregion bound applies only when both a center and a subregion are given.
                if (center != null && subregion != null && !subregion.IsInSubregion(targetPosition)){
                    continue;
                }
                // Casting down 2.5 from 0.5 above finds ground between 0.5 above and 2.0 below the
                // grid point; the ground hit point, not the grid point, becomes the position.
                if (Physics.Raycast(targetPosition + Vector3.up * 0.5f, Vector3.down, out var hit, 2.50f, teleportableObjLayer)){
                    var teleportableObj = hit.transform.GetComponent<TeleportableObject>();
                    if (teleportableObj != null && teleportableObj.CurrentTeleportingTag != TeleportingTag.Forbidden){
                        var valid = false;
                        var targetTeleportPosition = hit.point;
                        // A spot is kept only if no non-target online player stands within 0.6
                        // horizontally and under 2.5 vertically of the ground point; the flag is
                        // set when such a player is found.
                        foreach (var userIdPositionPair in allOnlinePlayerPositionMap){
                            var userId = userIdPositionPair.Key;
                            if (targetUserMap.ContainsKey(userId)){
                                continue;
                            }
                            var playerPosition = userIdPositionPair.Value;
                            if (Mathf.Abs(targetTeleportPosition.y - playerPosition.y) < 2.50f && Vector2.Distance(new Vector2(targetTeleportPosition.x, targetTeleportPosition.z), new Vector2(playerPosition.x, playerPosition.z)) < spotDistance * 0.50f){
                                valid = true;
                            }
                        }
                        if (!valid){
                            validPositionList.Add(targetTeleportPosition);
                        }
                    }
                }
            }

            Debug.Log(string.Format("[GroupTeleportSummonDevice::FindValidPositions] Valid position number: {0}", validPositionList.Count));

            return validPositionList;
        }

        /// <summary>
        /// Scans root objects of the active scene whose names start with Logic and returns the
        /// ISubregion components under the first such root that has any, or an empty array.
        /// </summary>
        static ISubregion[] GetISubregions(){
            Scene activeScene = SceneManager.GetActiveScene();
            var rootList = activeScene.GetRootGameObjects().Where(obj => obj.name.StartsWith("Logic")).ToArray();
            foreach (var logic in rootList){
                var regionList = logic.GetComponentsInChildren<ISubregion>();
                if (regionList.Length > 0){
                    return regionList;
                }
            }
            return new ISubregion[]{};
        }

        /// <summary>
        /// Shuffles all online users and deals them into at most numOfPos groups of two, spreading
        /// extras over the groups. With 5 users and 3 positions, groups [a,b] and [c,d] are made;
        /// the third pair does not fit, so e joins the first group and the loop stops. With 7 users
        /// and 3 positions, three pairs fill every position and the leftover user goes to group 0
        /// in the modulo loop.
        /// </summary>
        static List<List<string>> GetUserGroupList(int numOfPos){
            System.Random random = new System.Random();
            var users = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            users = users.OrderBy(x => random.Next()).ToArray();
            var numOfUsers = users.Length;
            var users2d = new List<List<string>>();

            int allocatedUser = 0;
            int groupMember = 2;
            for (int i = 0; i < numOfPos; i++){
                if (allocatedUser + groupMember <= numOfUsers){
                    users2d.Add(new List<string>());
                    for (int j = 0; j < groupMember; j++){
                        users2d[i].Add(users[allocatedUser].Profile.Id);
                        allocatedUser++;
                    }
                } else {
                    for (int i2 = 0; i2 < users2d.Count; i2++){
                        if (allocatedUser < numOfUsers){
                            users2d[i2].Add(users[allocatedUser].Profile.Id);
                            allocatedUser++;
                        }
                    }
                    break;
                }
            }

            // Users left over after every position got a pair are spread round-robin, starting
            // from the first group.
            numOfPos = users2d.Count;
            for (int i = allocatedUser; i < numOfUsers; i++){
                users2d[i % numOfPos].Add(users[i].Profile.Id);
            }

            return users2d;
        }

        /// <summary>
        /// Raises the start by maxDistance and casts down the same distance, so it finds
        /// Teleport-layer ground only between the given point and maxDistance above it. Returns the
        /// hit point, or null when nothing is hit.
        /// </summary>
        static Vector3? FindTeleportPosition(Vector3 currentPosition, float maxDistance){
            currentPosition = new Vector3(currentPosition.x, currentPosition.y + maxDistance, currentPosition.z);
            var teleportableObjLayer = 1 << LayerMask.NameToLayer("Teleport");
            if (Physics.Raycast(currentPosition, Vector3.down, out var hit, maxDistance, teleportableObjLayer)){
                return hit.point;
            }
            return null;
        }

        /// <summary>
        /// Builds the same 7×7 grid around the subregion's own position, oriented by its flattened
        /// forward and right, with spacing spotDistance × ratio (ratio 2 gives 2.4). Keeps only
        /// points inside the subregion; unlike FindValidPositions, it includes the center.
        /// </summary>
        static Vector3[] GetTeleportTestPositions(ISubregion subregion, float ratio){
            List<Vector3> points = new List<Vector3>();
            var subregionTransform = subregion.transform;

            // Calculate spawn directions
            Vector3 V = subregionTransform.forward;
            V.y = 0;
            V.Normalize();
            Vector3 H = subregionTransform.right;
            H.y = 0;
            H.Normalize();

            var distance = spotDistance * ratio;
            for (int i = 0; i < summonSpots.Length; i++){
                var spot = summonSpots[i];
                var targetPosition = subregionTransform.position + spot.x * distance * H + spot.y * distance * V;
                if (subregion.IsInSubregion(targetPosition)){
                    points.Add(targetPosition);
                }
            }

            return points.ToArray();
        }

        /// <summary>
        /// Group i goes to regions[i]; GetUserGroupList makes no more groups than there are
        /// regions, so the index stays in range.
        /// </summary>
        public static void SeparateGroup() {
            var regions = GetISubregions();
            var groupList = GetUserGroupList(regions.Length);
            for (int i = 0, n = groupList.Count; i < n; i++){
                var found = false;
                // Tries grid spacings of 1, 2 and 3 times spotDistance. It takes the first test
                // point that has ground within the region height above it and at least as many
                // valid spots as the group has members.
                for (float ratio = 1.0f; ratio <= 3; ratio++){
                    var points = GetTeleportTestPositions(regions[i], ratio);
                    Debug.Log($"[{TAG}::SeparateGroup] teleportTestPositions i={i} ratio={ratio} count={points.Length}");
                    foreach (var point in points){
                        var pointRay = FindTeleportPosition(point, regions[i].Height);
                        if (pointRay != null && CalculateValidPositionNumber(groupList[i], pointRay, regions[i]) >= groupList[i].Count){
                            Debug.Log($"[{TAG}::SeparateGroup] Summon i={i} numOfUsers={groupList[i].Count} position={pointRay} center={regions[i].transform.position}");
                            // One summon request per group; the first point that fits wins and the
                            // search for that group stops.
                            EventBus.TriggerEvent(new RequestToSummonUserEvent(groupList[i], pointRay, regions[i]));
                            found = true;
                            break;
                        }
                    }
                    if (found){
                        break;
                    }
                }

                if (!found){
                    Debug.LogWarning($"[{TAG}::SeparateGroup] not found for i={i} numOfUsers={groupList[i].Count} center={regions[i].transform.position}");
                }
            }
        }

        /// <summary>
        /// Needs at least 2 online users and at least 2 subregions; both checks run, so each
        /// failing reason gets logged.
        /// </summary>
        public static bool IsSeparateGroupAllowed(){
            var isAllowed = true;
            var numOfUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length;
            if (numOfUsers < 2){
                Debug.Log($"[{TAG}::IsSeparateGroupAllowed] not allowed because of numOfUser={numOfUsers}");
                isAllowed = false;
            }
            var numOfRegions = GetISubregions().Length;
            if (numOfRegions < 2){
                Debug.Log($"[{TAG}::IsSeparateGroupAllowed] not allowed because of numOfRegions={numOfRegions}");
                isAllowed = false;
            }
            Debug.Log($"[{TAG}::IsSeparateGroupAllowed] isAllowed={isAllowed} numOfUser={numOfUsers} numOfRegions={numOfRegions}");
            return isAllowed;
        }
    }

    /// <summary>
    /// Multiplayer event whose three lists OnOtherPlayerSummon reads in parallel, index i giving
    /// user i's position and Euler rotation.
    /// </summary>
    public class OtherPlayerSummonEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly List<Vector3> PositionList;
        public readonly List<Vector3> RotationList;
        public readonly List<string> TargetUserIdList;
        public readonly bool IsSeparateGroup;

        public OtherPlayerSummonEvent(string inSenderPlayerId, List<string> inTargetUserIdList, List<Vector3> inPositionList, List<Vector3> inRotationList, bool isSeparateGroup) : base(inSenderPlayerId)
        {
            TargetUserIdList = inTargetUserIdList;
            PositionList = inPositionList;
            RotationList = inRotationList;
            IsSeparateGroup = isSeparateGroup;
        }
    }
}
