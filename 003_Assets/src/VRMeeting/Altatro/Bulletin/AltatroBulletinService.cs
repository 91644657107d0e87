/*
 * Builds bulletin entries for a set of portals. Each portal's room token is looked up in the
 * business manager's org meeting data. A persistent meeting yields one persistent bulletin, a
 * dynamic meeting yields a bulletin built from a web request for its sessions, and any other type
 * yields nothing. Requests for all portals run concurrently and their results are merged in portal
 * order. The callback-based session request is wrapped in a TaskCompletionSource so callers can
 * await it.
 */
using CommonComponent;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Meeting;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.Setting;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinService
    {
        public async Task<List<IAltatroBulletingData>> GetBulletinsByPortalsDataAsync(List<AltatroSuperAppPortalModel> portals)
        {
            Debug.Log("[AltatroBulletinService][GetBulletinsByPortalsDataAsync]");
            try
            {
                List<IAltatroBulletingData> tmpBulletins = new List<IAltatroBulletingData>();
                var tasks = new List<Task<List<IAltatroBulletingData>>>();
                // Starting every task before awaiting lets the portal lookups overlap instead of
                // running one after another.
                for (int c = 0; c < portals.Count; c++)
                {
                    tasks.Add(GetBulletinsByPortalDataAsync(portals[c]));
                }
                await Task.WhenAll(tasks);

                // Awaiting each finished task in list order keeps the merged list in the same
                // order as the portals.
                foreach (var item in tasks)
                {
                    tmpBulletins.AddRange(await item);
                }
                return tmpBulletins;
            }
            catch (SystemException e)
            {
                Debug.Log("[AltatroBulletinService][GetBulletinsByPortalsDataAsync][ERROR] " + e.Message);
                return new List<IAltatroBulletingData>();
            }
        }

        public async Task<List<IAltatroBulletingData>> GetBulletinsByPortalDataAsync(AltatroSuperAppPortalModel portal)
        {
            List<IAltatroBulletingData> tmpBulletins = new List<IAltatroBulletingData>();
            AltatroSuperAppPortalModel p = portal;
            OrgMeetingAndTypeModel meetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(p.RoomToken);
            string roomToken = p.RoomToken;
            string meetingType = meetingData.orgMeetingType;
            Debug.Log("[AltatroBulletinService][GetBulletinsByPortalDataAsync] roomToken: " + roomToken + ", meetingType: " + meetingType);
            // The meeting type decides the bulletin's shape; persistent entries carry only space
            // name, version and type.
            if (meetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                AltatroBulletinPersistentData altatroData = new AltatroBulletinPersistentData { spaceName = meetingData.name, version = meetingData.versionInfo, meetingType = meetingType };
                tmpBulletins.Add(altatroData);
            }
            else if (meetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                List<AltatroBulletinDynamicData> meetingBulletins = await GetDynamicBulletinsByMeetingDataAsync(meetingData);
                if (meetingBulletins == null)
                {
                    Debug.Log("[AltatroBulletinService][GetBulletinsByPortalDataAsync] result " + meetingType);
                }
                tmpBulletins.AddRange(meetingBulletins);
            }
            return tmpBulletins;
        }

        public async Task<List<AltatroBulletinDynamicData>> GetDynamicBulletinsByMeetingDataAsync(OrgMeetingAndTypeModel meetingData)
        {
            List<AltatroBulletinDynamicData> bulletinList = new List<AltatroBulletinDynamicData>();

            string roomToken = meetingData.roomToken;
            string meetingType = meetingData.orgMeetingType;
            RetrieveDynamicSessionTimePreiodInputModel inputMode = new RetrieveDynamicSessionTimePreiodInputModel();
            // The query window runs from the current UTC time to midnight at the start of
            // tomorrow.
            DateTime startTime = DateTime.UtcNow;
            DateTime endTime = DateTime.Today.AddDays(1);
            inputMode.startTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(startTime);
            inputMode.endTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp(endTime);
            inputMode.token = roomToken;
            VrMeetingWebServiceHelperForVfbDynamicSession vrMeetingWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
            var taskCompletionSource = new TaskCompletionSource<List<AltatroBulletinDynamicData>>();
            vrMeetingWebServiceHelperForVfbDynamicSession.RetrieveDynamicSessionTimePeriodRequest(inputMode, (string result) =>
            {
                long currentTimestamp = TimeUtility.GetCurTimeStamp();
                Debug.Log("[AltatroBulletinService][GetDynamicBulletinsByMeetingDataAsync][GetDynamicSession-Succeed] currentTimestamp: " + currentTimestamp.ToString());

                try
                {
                DynamicSessionDataArray sessionArray = JsonUtility.FromJson<DynamicSessionDataArray>(result);
                // A null or empty sessions array still produces one bulletin with only the space
                // details, so the meeting stays listed.
                if (sessionArray.sessions == null || sessionArray.sessions.Length == 0)
                {
                    // dynamic bulletin data, but has no session
                    AltatroBulletinDynamicData altatroData = new AltatroBulletinDynamicData { spaceName = meetingData.name, version = meetingData.versionInfo, meetingType = meetingType };
                    bulletinList.Add(altatroData);
                }
                else
                {

                    // Removed sessions are dropped and the rest sorted by start time; if every
                    // session was removed, the entry falls back to space details only.
                    DynamicSessionData[] sessions = sessionArray.sessions.Where(session => !session.removed).OrderBy(session => session.sessionStartTime).ToArray();
                    if (sessions.Length == 0)
                    {
                        Debug.Log("[AltatroBulletinService][GetDynamicBulletinsByMeetingDataAsync][GetDynamicSession-Succeed] bulletin has no available sessions");
                        AltatroBulletinDynamicData onlyMeetingBulletin = new AltatroBulletinDynamicData { spaceName = meetingData.name, version = meetingData.versionInfo, meetingType = meetingType };
                        bulletinList.Add(onlyMeetingBulletin);
                    }
                    else
                    {
                        Debug.Log("[AltatroBulletinService][GetDynamicBulletinsByMeetingDataAsync][GetDynamicSession-Succeed] " + meetingData.name + " bulletin has available session");
                        // Only the earliest remaining session goes into the bulletin, e.g.
                        // sessions starting at 14:00 and 09:00 yield the 09:00 one.
                        DynamicSessionData data = sessions.First();
                        AltatroBulletinDynamicData altatroData = new AltatroBulletinDynamicData
                        {
                            spaceName = meetingData.name,
                            version = meetingData.versionInfo,
                            meetingType = meetingType,
                            startAt = data.sessionStartTime,
                            endAt = data.sessionEndTime,
                            sessionName = data.topic,
                            sessionOwnerName = data.creatorName
                        };
                        bulletinList.Add(altatroData);
                    }
                }
                }
                catch (Exception e)
                {
                    // A parse failure is logged and the list is returned as it stands, possibly
                    // empty.
                    Debug.LogError("[AltatroBulletinService][GetDynamicBulletinsByMeetingDataAsync][GetDynamicSession-Failed] " + e.Message);
                }

                // Both callbacks call SetResult, so the awaited task completes whichever callback
                // the helper invokes.
                taskCompletionSource.SetResult(bulletinList);

            }, (string err) =>
            {
                Debug.LogError("[AltatroBulletinService][GetDynamicBulletinsByMeetingDataAsync][GetDynamicSession-Failed] " + err);
                // On a request error the list is still empty, so this meeting contributes no
                // bulletin.
                taskCompletionSource.SetResult(bulletinList);
            });

            return await taskCompletionSource.Task;
        }
    }
}
