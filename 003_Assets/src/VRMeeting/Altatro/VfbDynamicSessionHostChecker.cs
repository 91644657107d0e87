/*
 * A MonoBehaviour that polls the parent device's cached dynamic sessions and raises host-control
 * events when the active session in the current room changes. SetParentDevice must be called
 * before CheckSessionsPeriodically, because every check reads parentDevice.CacheDynamicSessions.
 * Each check picks a session that matches the current room token, is not removed, and is inside
 * its time window. It compares that session with the one found last time, firing a start event for
 * a new id or an all-end event when none remains. The polling coroutine is stopped on destroy.
 */
using System.Collections;
using UnityEngine;
using VRMeeting.Events.HostControl;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting.Altatro
{
    public class VfbDynamicSessionHostChecker : MonoBehaviour
    {
        static readonly string TAG = "VfbDynamicSessionHostChecker";

        //Second has to check session data periodically
        readonly int checkPeriod = 10;

        ViverseForBusinessDevice parentDevice;

        Coroutine checkSessionsCoroutine;
        DynamicSessionData currentSession;

        private void OnDestroy()
        {
            Debug.Log($"[{TAG}::OnDestroy]");
            if (checkSessionsCoroutine != null)
            {
                StopCoroutine(checkSessionsCoroutine);
                checkSessionsCoroutine = null;
            }
        }

        public void SetParentDevice(ViverseForBusinessDevice inDevice)
        {
            Debug.Log($"[{TAG}::SetParentDevice]");
            this.parentDevice = inDevice;
        }

        public void CheckSessionsPeriodically()
        {
            Debug.Log($"[{TAG}::CheckSessionsPeriodically]");
            if (checkSessionsCoroutine != null)
            {
                StopCoroutine(checkSessionsCoroutine);
                checkSessionsCoroutine = null;
            }
            // Any running loop is stopped first, so repeated calls keep a single polling
            // coroutine.
            checkSessionsCoroutine = StartCoroutine(CheckSessionsCoroutine());
        }

        IEnumerator CheckSessionsCoroutine()
        {
            Debug.Log($"[{TAG}::CheckSessionsCoroutine]");
            // Starting at 0 makes the first check run on the first frame. After that the timer
            // counts down checkPeriod seconds of unscaled time, so changing Time.timeScale does
            // not delay checks.
            float tempTimer = 0;
            while (true)
            {
                tempTimer -= Time.unscaledDeltaTime;
                if (tempTimer <= 0)
                {
                    CheckSessionData();
                    tempTimer = checkPeriod;
                }

                yield return null;
            }
        }

        void CheckSessionData()
        {
            var currentTimeMs = TimeUtility.GetCurTimeStamp();
            var currentSpaceId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            var cacheSession = currentSession;
            currentSession = null;
            foreach (var item in parentDevice.CacheDynamicSessions)
            {
                var session = item.Value;
                if (session != null)
                {
                    if (currentSpaceId == session.dynamicRoomToken && !session.removed)
                    {
                        // The start time is inclusive and the end time exclusive. A session with
                        // start 1000 and end 2000 is active at 1000 and 1999 but not at 2000. If
                        // several sessions qualify, the last one in the dictionary's enumeration
                        // wins.
                        if (currentTimeMs >= session.sessionStartTime && currentTimeMs < session.sessionEndTime)
                        {
                            currentSession = session;
                        }
                    }
                }

            }

            //Started new session
            if (currentSession != null && (cacheSession == null || currentSession.id != cacheSession.id))
            {
                Debug.Log($"[{TAG}::CheckSessionData] Dynamic session start! id: {currentSession.id}");
                long sessionId = currentSession.id;
                string sessionOwnerId = currentSession.creatorAccountId;
                string sessionOwnerName = currentSession.creatorName;
                string sessionHostCode = currentSession.dynamicRoomHostCode;
                // Moving straight from one session to another raises only this start event for the
                // new id, with no end event in between.
                CommonComponent.EventBus.TriggerEvent(new VfbHostControlSessionStartEvent(sessionId, sessionOwnerId, sessionOwnerName, sessionHostCode));
            }
            //Finish all session
            else if (cacheSession != null && currentSession == null)
            {
                Debug.Log($"[{TAG}::CheckSessionData] All dynamic sessions end!");
                CommonComponent.EventBus.TriggerEvent(new VfbHostControlAllSessionEndEvent());
            }
        }
    }
}
