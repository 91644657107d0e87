/*
 * Serializable snapshot of one player's screen-capture device, read field by field to spawn, move,
 * flip, count down, flash or remove that player's view.
 */
using System;
using UnityEngine;

namespace VRMeeting.ScreenCapture.NetworkView
{
    [System.Serializable]
    public class ScreenCaptureStatus
    {
        public bool IsSpawned { get; set; }
        public bool IsSelfieMode { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public int CountdownNumber { get; set; }
        public bool IsBigFlashTriggerd { get; set; }
    }
}
