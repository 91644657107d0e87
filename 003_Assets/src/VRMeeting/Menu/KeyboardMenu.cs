using System;
using CommonComponent;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Scripting;
using VRMeeting.Create3D;
using VRMeeting.HotSpot;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu.CreateVirtualDesktopMenu;
using VRMeeting.Telemetry;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Place where this function be Used
    /// </summary>
    public enum CurrentKeyboardPlace
    {
        /// <summary>
        /// Values are numbered by position, so UnKnown is 0 and is the enum's default.
        /// </summary>
        UnKnown,
        Lobby,
        Room,
        CreateMeetingDescription, // create space description
        VirtualDesktop,
        CreateMeetingName, // create space name
        NickName
    }

    // Refer to UnicodeEncoding.ASCII / Window's numbering in  https://unicodelookup.com/#mcro/1
    [Serializable]
    public enum KeyboardLanguageType
    {
        /// <summary>
        /// Values are serialized as integers, so renumbering an entry changes what existing data
        /// refers to.
        /// </summary>
        ENG = 0,
        CHT = 1, // 繁體 一二三四五
        CHS = 2, // 简体 0x2981 => 零一二三四五
        END = 3, // not being used.

        SYMBOLS = 4, // symbols keyboard / numerical keyboard range 1: 33~47, 91~126. For Emojis.
        SPEECHTOTEXT = 5, // SpeechToText.
        UMLAUTS = 6, // English + some weird symbols

        PREVIOUS = 7, // use for last language
        VOT = 8, //Viewer on top.

        VIEWER_CANVAS = 9, // viewer canvas is being used on special occasions
        TARGET_INPUTFIELD = 10, // a reference to its targeting InputField / TMPro.TMP_InputField, nothing changes, reuse the current language setting, backward compatible

        CURRENT = 11, // current keyboard language refer to KeyboardMenu static language
    }
}
