/*
 * Writes the debug menu's TextMeshPro labels. Most update methods read the value straight from the
 * VRAvatarPerfTestingManager singleton, so calling one after a change shows the live state. The
 * avatar source and live-avatar frequency are passed in by the caller instead.
 */
using TMPro;
using UnityEngine;
using VRAvatarDevelop;

namespace VRMeeting.Menu
{
    public class AvatarPerfTestingDebugMenuView : MenuView
    {
        [SerializeField] private TextMeshPro spawnAtSeatsButtonText;
        [SerializeField] private TextMeshPro enableIKButtonText;
        [SerializeField] private TextMeshPro showMeshButtonText;
        [SerializeField] private TextMeshPro avatarSourceLabelText;
        [SerializeField] private TextMeshPro ikFrequencyInFrameCountText;
        [SerializeField] private TextMeshPro ikFrequencyInFrameCountForLiveAvatarText;
        
        /// <summary>
        /// Refreshes only the four labels backed by manager state, because the other two need
        /// values from the caller.
        /// </summary>
        public void UpdateViewTexts()
        {
            UpdateSpawnAtSeatsButtonText();
            UpdateEnableIKButtonText();
            UpdateShowMeshButtonText();
            UpdateIKFrequencyInFrameCountLabelText();
        }

        public void UpdateSpawnAtSeatsButtonText()
        {
            // Concatenating a bool gives "True" or "False", e.g. "Spawn at seats: True".
            spawnAtSeatsButtonText.text = "Spawn at seats: " + VRAvatarPerfTestingManager.instance.IsSpawnAtSeats;
        }

        public void UpdateEnableIKButtonText()
        {
            enableIKButtonText.text = "Enable IK: " + VRAvatarPerfTestingManager.instance.IsEnableIK;
        }
        
        public void UpdateShowMeshButtonText()
        {
            showMeshButtonText.text = "Show mesh: " + VRAvatarPerfTestingManager.instance.IsShowMesh;
        }

        public void UpdateAvatarSourceLabelText(VRAvatarPerfTestingManager.AvatarSource avatarSource)
        {
            // ToString on the enum prints the member's name.
            avatarSourceLabelText.text = "Avatar Source >> " + avatarSource.ToString();
        }
        
        public void UpdateIKFrequencyInFrameCountLabelText()
        {
            ikFrequencyInFrameCountText.text = "IK Frequency In Frame Count >> " + VRAvatarPerfTestingManager.instance.IKFrequencyInFrameCount.ToString();
        }

        /// <summary>
        /// DebugAvatarIkFrequency debug event on live avatar.
        /// </summary>
        public void UpdateIKFrequencyInFrameCountLabelTextForLiveAvatar(bool autoDetect, int frameCount)
        {
            // With auto-detect the text shows "Disable", and frameCount is ignored.
            if (autoDetect)
            {
                ikFrequencyInFrameCountForLiveAvatarText.text = "IK Frequency In Frame Count for Real Avatar >> Disable";
            }
            else
            {
                ikFrequencyInFrameCountForLiveAvatarText.text = "IK Frequency In Frame Count for Real Avatar >> " + frameCount.ToString();
            }
        }
    }
}
