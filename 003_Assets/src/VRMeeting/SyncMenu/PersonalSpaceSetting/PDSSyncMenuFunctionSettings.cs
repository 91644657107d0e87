/*
 * While this component is enabled, three static flags show the music control shortcut and disable
 * the host control and room info buttons; disabling it restores all three.
 */
using UnityEngine;
using VRMeeting.SyncMenu.CentralFunction;
using VRMeeting.SyncMenu.MusicControlShortCut;
using VRMeeting.SyncMenu.Panel;

namespace VRMeeting.SyncMenu.PersonalSpaceSetting
{
    public class PDSSyncMenuFunctionSettings : MonoBehaviour
    {
        void OnEnable()
        {
            PDSMusicControlShortCut.ShowMusicControl = true;
            PDSHostControlPanelButtonMenuController.DisableButton = true;
            PDSRoomInfoFunction.DisableButton = true;
        }

        void OnDisable()
        {
            PDSMusicControlShortCut.ShowMusicControl = false;
            PDSHostControlPanelButtonMenuController.DisableButton = false;
            PDSRoomInfoFunction.DisableButton = false;
        }
    }
}
