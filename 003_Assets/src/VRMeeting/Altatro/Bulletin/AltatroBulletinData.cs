/*
 * Plain data classes for bulletin boards. A shared base holds the status, space name, version and
 * meeting type. A dynamic variant adds meeting start and end times and the current session
 * details, and a persistent variant adds nothing.
 */
using UnityEngine;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinData : IAltatroBulletingData
    {
        public string status; //"not_in_meeting" | "preparing" | "on_meeting", // 尚未進入會議/會議準備中許願牆訊息/會議進行中
        public string spaceName;
        public string version;

        public string meetingType;
    }

    public class AltatroBulletinDynamicData: AltatroBulletinData
    {
        public long startAt; // 會議開始時間
        public long endAt; // 會議結束時間其至會議是否會自動結束
        public string sessionName; // 會議進行中議程名稱
        public string sessionOwnerName; // 會議進行中議程主講者 
    }

    public class AltatroBulletinPersistentData : AltatroBulletinData
    {
        //客製支援固定版本。
    }
}
