/*
 * Draws a debug IMGUI panel with a logout button, the local user's name, id, first-run flag, host
 * flag and paid type, and a button that steps the hand-tracking mode. Awake stores the component
 * in a static field and passes OnGUIUpdate to the static RegisterGUIMenuFunc under the title
 * "DebugGUIMenu". OnDestroy passes the same title to UnregisterGUIMenuFunc. OnGUIUpdate is built
 * from GUILayout calls, so it has to run during an IMGUI pass.
 */
using UnityEngine;
using VRMeeting;
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections.Generic;
using System;
using VRMeeting.Annotation;
using VRMeeting.Conference;
using VRMeeting.Menu;
using VRMeeting.RemoteDesktop;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Network;
using CommonComponent.Network;
using VRMeeting.Util;
using UnityEngine.EventSystems;
using PDS;
using Photon.Pun;
using Photon.Realtime;
using VRMeeting.Chromium;

public class DebugGUIMenuManager : MonoBehaviour{
    public DebugGUIMenuManager()
    {
    }

    void Awake()
    {
        _instance = this;
        RegisterGUIMenuFunc("DebugGUIMenu", OnGUIUpdate);
    }

    private void OnDestroy()
    {
        UnregisterGUIMenuFunc("DebugGUIMenu");
    }

    Dictionary<string, Action> guiCallbackMap = new Dictionary<string, Action>();
    string currentTitle = string.Empty;

    static DebugGUIMenuManager _instance;
    bool bEnable;

    System.Action currentFunc;

    public static void RegisterGUIMenuFunc(string title, Action guiCallback)
    {
    }

    public static void UnregisterGUIMenuFunc(string title)
    {
    }


    void OnGUIUpdate()
    {
        // GUILayout.Button returns true only for the event in which it is clicked, so sign-out and
        // quit happen once per click.
        if (GUILayout.Button("Logout"))
        {
            AccountSignOut();
        }
        UpdateUserInfo();
        UpdateHandTracking();
    }

    private void AccountSignOut()
    {
        // Sign-out is requested with false, and the application quits right after.
        SocialManager.instance.AccountSignOut(false);
        Application.Quit();
    }

    private void UpdateUserInfo()
    {
        var me = VRMeetingDataManager.instance.UsersData.Me;
        // With no local user data yet, only the user block is skipped; the hand-tracking button
        // below still draws, because this return only leaves UpdateUserInfo.
        if (me == null)
            return;

        GUILayout.Label("==================================");
        GUILayout.Label("Name:" + me.Profile.Name + " ID:" + me.Profile.Id);
        GUILayout.Label($"IsFtue:{IsFtue} IsHost:{me.IsHost} PaidType:{me.UserPaidType}");
    }
    private bool IsFtue
    {
        get {
            // If any link in the saved-data chain is null, the user counts as first run; otherwise
            // the user counts as first run while progressLobbyLoginPage is false.
            if (VRMeetingDataManager.instance.PersonalSavedData == null ||
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData == null ||
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress == null)
            {
                return true;
            }
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage == false;
        }
    }

    private void UpdateHandTracking()
    {
        // Only one button is shown, labelled with the next mode, so clicks cycle Disable to Auto
        // to AlwaysEnable and back to Disable; any other mode value draws no button.
        switch (HandTrackingSystem.ActiveMode)
        {
            case HandTrackingSystem.HandTrackingActiveMode.Disable:
                if (GUILayout.Button("Auto enable hand tracking"))
                {
                    HandTrackingSystem.ActiveMode = HandTrackingSystem.HandTrackingActiveMode.Auto;
                }
                break;
            case HandTrackingSystem.HandTrackingActiveMode.Auto:
                if (GUILayout.Button("Always enable hand tracking"))
                {
                    HandTrackingSystem.ActiveMode = HandTrackingSystem.HandTrackingActiveMode.AlwaysEnable;
                }
                break;
            case HandTrackingSystem.HandTrackingActiveMode.AlwaysEnable:
                if (GUILayout.Button("Disable hand tracking"))
                {
                    HandTrackingSystem.ActiveMode = HandTrackingSystem.HandTrackingActiveMode.Disable;
                }
                break;
        }
    }
}
