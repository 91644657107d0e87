/*
 * Converts between the stored comma-separated display-group string and a dictionary of
 * VisibleGroup flags, and decides from both whether an object is visible in a room. An empty
 * string, "All" or any unparsable input expands to every group except All and None, while "None"
 * yields an empty dictionary. Serialization reverses this and treats nine entries as All.
 * ShouldShowObject combines the parsers: an object tagged All shows in any room that has at least
 * one group; any other object needs its own group in the room's set.
 */
using System;
using System.Collections.Generic;
using Caress.Logging;
using RemoveObjectNamespace;
using VRMeeting;
using VRMeeting.PlacedObjects;
using ScriptLibraryObjectNamespace;
using System.Text.RegularExpressions;
using CommonComponent;
using UnityEngine;
using VRMeeting.MeetingUsdObject;

public static class DisplayGroupUtil
{
    /// <summary>
    /// 輸入展示的群組類別字串，解析完再重新產生 DisplayGroupData
    /// </summary>
    /// <returns>解析完的 DisplayGroupData</returns>
    public static Dictionary<VisibleGroup, bool> GetDisplayGroupDataFromString(string displayGroupString)
    {
        if (string.IsNullOrEmpty(displayGroupString))
        {
            return GenerateAllDisplayGroupData();
        }

        if (displayGroupString.Equals("All", StringComparison.OrdinalIgnoreCase))
        {
            return GenerateAllDisplayGroupData();
        }

        if (displayGroupString.Equals("None", StringComparison.OrdinalIgnoreCase))
        {
            return new Dictionary<VisibleGroup, bool>();
        }

        // Each piece goes to Enum.Parse case-sensitively; one bad piece, such as the "x" in
        // "<valid>,x", discards the whole list and falls back to all groups.
        var groupStringList = Regex.Split(displayGroupString, ",");
        var displayGroupData = new Dictionary<VisibleGroup, bool>();
        foreach (var s in groupStringList)
        {
            try
            {
                var visibleGroup = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), s);
                // A repeated name makes Add throw, and the catch also turns that into all groups.
                displayGroupData.Add(visibleGroup, true);
            }
            catch (Exception)
            {
                return GenerateAllDisplayGroupData();
            }
        }

        return displayGroupData;
    }

    /// <summary>
    /// 輸入 DisplayGroupData，會轉換為資料上面存的格式字串
    /// </summary>
    public static string GetDisplayGroupStringFromData(Dictionary<VisibleGroup, bool> displayGroupData)
    {
        // Nine is taken as the count of concrete groups, so any nine-entry dictionary becomes
        // "All" whatever its keys; the bool values are never read.
        if (displayGroupData.Count == 9)
        {
            return "All";
        }

        if (displayGroupData.Count == 0)
        {
            return "None";
        }

        var displayGroupDataString = string.Empty;
        // Order follows dictionary enumeration; for example, keys A and B build "A,B,", and the
        // trailing comma is cut to give "A,B".
        foreach (var data in displayGroupData)
        {
            displayGroupDataString += data.Key.ToString();
            displayGroupDataString += ",";
        }

        if ((displayGroupDataString.Length > 0) && (displayGroupDataString[displayGroupDataString.Length - 1] == ','))
        {
            displayGroupDataString = displayGroupDataString.Substring(0, displayGroupDataString.Length - 1);
        }

        return displayGroupDataString;
    }

    /// <summary>
    /// 輸出所有群組
    /// </summary>
    private static Dictionary<VisibleGroup, bool> GenerateAllDisplayGroupData()
    {
        var visibleGroups = new Dictionary<VisibleGroup, bool>();
        // All and None are markers rather than groups, so they are left out.
        foreach (VisibleGroup displayGroup in Enum.GetValues(typeof(VisibleGroup)))
        {
            switch (displayGroup)
            {
                case VisibleGroup.All:
                    break;
                case VisibleGroup.None:
                    break;
                default:
                    visibleGroups.Add(displayGroup, true);
                    break;
            }
        }

        return visibleGroups;
    }

    /// <summary>
    /// 判斷物件模型是否該顯示
    /// </summary>
    public static bool ShouldShowObject(string objectDisplayGroupString, string roomDisplayGroupString)
    {
        var objectDisplayGroup = ConvertToDisplayGroup(objectDisplayGroupString);
        var roomDisplayGroupData = GetDisplayGroupDataFromString(roomDisplayGroupString);

        return ShouldShowObject(objectDisplayGroup, roomDisplayGroupData);
    }

    /// <summary>
    /// 判斷物件模型是否該顯示
    /// </summary>
    public static bool ShouldShowObject(VisibleGroup objectDisplayGroup,
        Dictionary<VisibleGroup, bool> roomDisplayGroupData)
    {
        // An empty room set hides everything, even objects tagged All.
        if(roomDisplayGroupData.Count == 0)
        {
            return false;
        }

        if(roomDisplayGroupData.ContainsKey(objectDisplayGroup) || objectDisplayGroup == VisibleGroup.All)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// convert string to enum
    /// </summary>
    private static VisibleGroup ConvertToDisplayGroup(string objectDisplayGroupString)
    {
        // A null or unparsable tag is logged and counted as All, so that object shows in every
        // room with at least one group.
        try
        {
            var visibleGroup = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), objectDisplayGroupString);
            return visibleGroup;
        }
        catch (Exception e)
        {
            Debug.LogError($"[PlacedObjectsPanelView::UpdateObjectGroupDropDownList] Error parsing display group: {objectDisplayGroupString}. Exception: {e}");
            return VisibleGroup.All;
        }
    }
}
