/*
 * Serializable monitor with empty start and stop methods, so the warning callback is never
 * invoked.
 */
using System;
using UnityEngine;

namespace VRMeeting.NetworkMonitor
{
    [Serializable]
    public class NetworkMonitorBase
    {
        public void StartMonitor(Action<NetworkMonitorTarget> warningCallback)
        {
        }

        public void StopMonitor()
        {
        }
    }
}
