/*
 * Holds the bulletins shown by the view together with a current index, and answers each view query
 * from the entry at that index. The bulletin string getters cast that entry with as and catch
 * SystemException, turning a failed cast or an out-of-range index into an empty string so the view
 * shows blanks. Button and layout flags depend only on the bulletin count and index: a single
 * bulletin hides the version text, centres the type label and leaves both arrows inactive. Labels
 * come from SmartLocalization, with English fallbacks for two of them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinViewModel
    {
        /// <summary>
        /// Starts empty; the getters index it with index, so index must stay within 0 to Count-1.
        /// </summary>
        internal List<IAltatroBulletingData> bulletins = new List<IAltatroBulletingData>();

        internal List<AltatroSuperAppPortalModel> portals;
        /// <summary>
        /// Public and not range-checked in this class.
        /// </summary>
        public int index;
        internal AltatroBulletinCallback bulletinDelegate;

        public AltatroBulletinViewModel(List<AltatroSuperAppPortalModel> portals)
        {
            this.portals = portals;
        }

        public string GetFirstBulletinSpaceName()
        {
            try
            {
                // A non-AltatroBulletinData entry makes as yield null and the field access throw
                // NullReferenceException, which the catch turns into an empty string, as it does
                // for an out-of-range index.
                return (bulletins[index] as AltatroBulletinData).spaceName;
            }
            catch (SystemException ex)
            {
                Debug.Log("[AltatroBulletinViewModel][GetFirstBulletinSpaceName][ERROR] " + ex.Message);
                return "";
            }
        }

        public string GetFirstBulletinVersionName()
        {
            try
            {
                // With several bulletins, a null or empty version is shown as "version 1".
                if (bulletins.Count == 1)
                {
                    return "";
                }
                AltatroBulletinData data = bulletins[index] as AltatroBulletinData;
                return string.IsNullOrEmpty(data.version) ? "version 1" : data.version;
            }
            catch (SystemException ex)
            {
                Debug.Log("[AltatroBulletinViewModel][GetFirstBulletinVersionName][ERROR] " + ex.Message);
                return "";
            }
        }

        public string GetFirstBulletinMeetingType()
        {
            try
            {
                IAltatroBulletingData data = bulletins[index];
                data.GetType();
                // Matching is by exact type equality, so any other type, subclasses included, gets
                // an empty string.
                if (data.GetType() == typeof(AltatroBulletinDynamicData))
                {
                    return CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC;
                }
                else if (data.GetType() == typeof(AltatroBulletinPersistentData))
                {
                    return CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT;
                }
                else
                {
                    return "";
                }
            }
            catch (SystemException ex)
            {
                Debug.Log("[AltatroBulletinViewModel][GetFirstBulletinMeetingType][ERROR] " + ex.Message);
                return "";
            }
        }

        public string GetFirstBulletinSessionTime()
        {
            try
            {
                AltatroBulletinDynamicData data = bulletins[index] as AltatroBulletinDynamicData;
                // Both timestamps go through TimeUtility with a second argument of 0 and are then
                // converted to local time in 12-hour form; a session from 09:00 to 10:30 local
                // time reads "09:00 AM - 10:30 AM" in an English culture.
                DateTime dateStart = TimeUtility.GetDateTimeFromTimeStamp(data.startAt, 0);
                DateTime dateEnd = TimeUtility.GetDateTimeFromTimeStamp(data.endAt, 0);
                string start = dateStart.ToLocalTime().ToString("hh:mm tt");
                string end = dateEnd.ToLocalTime().ToString("hh:mm tt");
                return start + " - " + end;
            }
            catch (SystemException ex)
            {
                Debug.Log("[AltatroBulletinViewModel][GetFirstBulletinSpaceName][ERROR] " + ex.Message);
                return "";
            }
        }

        public string GetFirstBulletinSessionName()
        {
            try
            {
                return (bulletins[index] as AltatroBulletinDynamicData).sessionName;
            }
            catch (SystemException ex)
            {
                Debug.Log("[AltatroBulletinViewModel][GetFirstBulletinSessionName][ERROR] " + ex.Message);
                return "";
            }
        }

        public string GetFirstBulletinSessionOwnerName()
        {
            try
            {
                return (bulletins[index] as AltatroBulletinDynamicData).sessionOwnerName;
            }
            catch (SystemException ex)
            {
                Debug.Log("[AltatroBulletinViewModel][GetFirstBulletinSessionOwnerName][ERROR] " + ex.Message);
                return "";
            }
        }

        public bool GetFirstBulletinHasDynamicSessions()
        {
            // No try/catch here, so an out-of-range index throws; a non-dynamic entry, or one
            // whose session name and owner are both null, counts as having no sessions.
            AltatroBulletinDynamicData data = bulletins[index] as AltatroBulletinDynamicData;
            if (data == null || (data.sessionName == null && data.sessionOwnerName == null))
            {
                return false;
            }
            return true;
        }

        public string GetBulletinNoDynamicSessonsTxt()
        {
            // The fallback applies only when the lookup returns null.
            return SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions") ?? "There are no sessions scheduled for today";
        }

        public string GetBulletinAvailableTxt()
        {
            return SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Available") ?? "Available now";
        }

        public string GetPersistentTxt()
        {
            return SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent") ?? "";
        }

        public string GetDynamicTxt()
        {
            return SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic") ?? "";
        }

        public TextAlignmentOptions GetMeetingTypeTextAlignment()
        {
            // Zero bulletins also fall through to MidlineLeft.
            if (bulletins.Count == 1)
            {
                return TextAlignmentOptions.Midline;
            }
            return TextAlignmentOptions.MidlineLeft;
        }

        public bool IsVersionTxtActive()
        {
            if (bulletins.Count > 1)
            {
                return true;
            }
            return false;
        }

        public bool IsPrevBtnActive()
        {
            if (bulletins.Count > 1)
            {
                return true;
            }
            return false;
        }

        public bool IsPrevDisableBtnActive()
        {
            // True only at the first of several bulletins.
            return IsPrevBtnActive() && index == 0;
        }

        public bool IsPrevBtnEnable()
        {
            // Count 3 at index 2 gives true and Count 1 at index 0 gives false, while index above
            // 0 returns true even when Count is 1 or 0.
            if (bulletins.Count > 1 && index > 0)
            {
                return true;
            }
            else if (index == 0)
            {
                return false;
            }
            else if (index > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsNextBtnActive()
        {
            if (bulletins.Count > 1)
            {
                return true;
            }
            return false;
        }

        public bool IsNextDisableBtnActive()
        {
            // True only at the last of several bulletins, e.g. Count 3 at index 2.
            return IsNextBtnActive() && index == bulletins.Count - 1;
        }

        public bool IsNextBtnEnable()
        {
            // With 3 bulletins, index 0 or 1 gives true and index 2 gives false.
            if (bulletins.Count > 1 && index != bulletins.Count - 1)
            {
                return true;
            }
            return false;
        }

        public string GetAllJsonString()
        {
            // The whole list is serialized, not only the current entry, and reference loops are
            // skipped instead of raising an exception.
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            return JsonConvert.SerializeObject(bulletins, settings);
        }
    }
}
