/*
 * Deletes cached avatar folders that have not been read since a cutoff, by default one month
 * before now. CleanUpOutdatedBinaryData walks every subfolder of the avatars directory. It treats
 * each folder name as an avatar code and reads its Unix-seconds last-read time through
 * GetLastReadTime. Folders older than the cutoff are deleted recursively.
 */
using System;
using System.IO;
using UnityEngine;
using VRAvatar;

namespace VRMeeting
{
    public static class VRMeetingAvatarDataUtils
    {
        public static readonly string UPDATE_TIME_FILE_NAME = "updateTime.txt";
        public static readonly string LAST_READ_TIME_FILE_NAME = "lastReadTime.txt";

        /// <summary>
        /// 아바타 마지막으로 접근 시간 읽기
        /// </summary>
        /// <param name="avatarCode">ex - realistic_0001</param>
        /// <returns>Unix timestamp</returns>
        private static long GetLastReadTime(string avatarCode)
        {
            // Returns -1 when the folder or the time file is missing.
            string avatarDir = VRAvatarManager.instance.Storage.GetAvatarDirectory(avatarCode);
            if (!Directory.Exists(avatarDir))
                return -1;

            string lastReadTimeFilePath = Path.Combine(avatarDir, LAST_READ_TIME_FILE_NAME);
            if (!File.Exists(lastReadTimeFilePath))
                return -1;

            string timeStr = File.ReadAllText(lastReadTimeFilePath);
            long timeLong = -1;
            // On unparseable text, TryParse sets timeLong to 0 and overwrites the -1. Both values
            // fall below any real cutoff, so such folders are deleted.
            long.TryParse(timeStr, out timeLong);

            return timeLong;
        }

        /// <summary>
        /// 현재 시간을 기준으로 지난 한 달 동안, 한번도 읽혀지지 않은 아바타 정리
        /// </summary>
        public static void CleanUpOutdatedBinaryData()
        {
            DateTimeOffset dateTimeOffset = DateTimeOffset.Now;
            // AddMonths clamps the day, e.g. March 31 gives February 28 or 29.
            dateTimeOffset = dateTimeOffset.AddMonths(-1);
            CleanUpOutdatedBinaryData(dateTimeOffset.ToUnixTimeSeconds());
        }

        /// <summary>
        /// 아바타 바이너리 데이터 정리
        /// </summary>
        /// <param name="outdateTimestamp">정리 기준 타임 스탬프</param>
        private static void CleanUpOutdatedBinaryData(long outdateTimestamp)
        {
            string avatarsDir = VRAvatarManager.instance.Storage.GetAvatarsDirectory();
            if (!Directory.Exists(avatarsDir))
                return;

            string[] avatarDirs = Directory.GetDirectories(avatarsDir);
            for (int i = 0; i < avatarDirs.Length; i++)
            {
                string avatarCode = new DirectoryInfo(avatarDirs[i]).Name;
                long lastReadTime = GetLastReadTime(avatarCode);

                // 오래된 데이터 제거
                if (lastReadTime < outdateTimestamp)
                {
                    // Recursive delete removes the folder and everything in it.
                    Directory.Delete(avatarDirs[i], true);
                    Debug.Log("[RealisticAvatarGenerator] outdate binary data deleted: " + avatarCode);
                }
            }
        }
    }
}
