/*
 * Keeps a scene object in step with each OpenXR hardware tracker. Connect and disconnect events
 * from InputDevices add and remove devices in trackerDictionary, keyed by serial number. They also
 * create or destroy the matching tracker object through the base class. Each frame, Update copies
 * every registered tracker's position and rotation onto its object and rebuilds any object that
 * has been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace CommonComponent
{
    /// <summary> The implementation of TrackerManager on OpenXR. </summary> 
    public class OpenXRTrackerManager : ITrackerManager
    {
        /// <summary>
        /// inputDeviceList is a reusable buffer refilled each frame. trackerDictionary is the
        /// registry of connected trackers, and a serial absent from it is never posed or rebuilt.
        /// </summary>
        List<InputDevice> inputDeviceList = new List<InputDevice>();
        Dictionary<string, InputDevice> trackerDictionary = new Dictionary<string, InputDevice>();

        /// <summary>
        /// The handlers attach to the static InputDevices events, so they fire for this instance
        /// until they are removed.
        /// </summary>
        protected virtual void Awake()
        {
            // register device connect and disconnect event
            InputDevices.deviceConnected += OnDeviceConnected;
            InputDevices.deviceDisconnected += OnDeviceDisonnected;
        }

        // create the tracker object when tracker connected
        void OnDeviceConnected(InputDevice device)
        {
            if (device.role != InputDeviceRole.HardwareTracker)
            {
                return;
            }

            Debug.Log("[TrackerManager::OnDeviceConnected] Tracker connected, device SN: " + device.serialNumber);

            // A repeat connect for a serial already present is ignored, so no second object is
            // made.
            if (!trackerDictionary.ContainsKey(device.serialNumber))
            {
                trackerDictionary.Add(device.serialNumber, device);

                CreateTrackerObject(device);
            }
        }

        // destroy the tracker object when tracker disconnected
        void OnDeviceDisonnected(InputDevice device)
        {
            if (device.role != InputDeviceRole.HardwareTracker)
            {
                return;
            }

            Debug.Log("[TrackerManager::OnDeviceDisonnected] Tracker disconnected, device SN: " + device.serialNumber);

            if (trackerDictionary.ContainsKey(device.serialNumber))
            {
                trackerDictionary.Remove(device.serialNumber);
            }

            // The object model is destroyed by serial even when that serial was never registered.
            DestroyTrackerObjectModel(device.serialNumber);
        }

        void Update()
        {
            // update tracker tracked flag
            UpdateTrackedFlag();
        }

        void UpdateTrackedFlag()
        {
            // Only trackers present at the HardwareTracker node this frame are posed. A registered
            // device missing from the list keeps its last pose.
            InputDevices.GetDevicesAtXRNode(XRNode.HardwareTracker, inputDeviceList);
            foreach (InputDevice device in inputDeviceList)
            {
                Vector3 devicePosition = Vector3.zero;
                device.TryGetFeatureValue(CommonUsages.devicePosition, out devicePosition);
                Quaternion deviceRotation = Quaternion.identity;
                device.TryGetFeatureValue(CommonUsages.deviceRotation, out deviceRotation);

                if (trackerDictionary.ContainsKey(device.serialNumber))
                {
                    // Unity's == null is true for destroyed objects. A destroyed object is
                    // therefore dropped and rebuilt at the device's current pose instead of being
                    // written to.
                    if (trackerObjectDictionary[device.serialNumber] == null)
                    {
                        trackerObjectDictionary.Remove(device.serialNumber);
                        CreateTrackerObject(device);
                    }
                    else
                    {
                        // Pose is applied as local values, so it is relative to the tracker
                        // object's parent.
                        trackerObjectDictionary[device.serialNumber].transform.localPosition = devicePosition;
                        trackerObjectDictionary[device.serialNumber].transform.localRotation = deviceRotation;
                    }
                }
            }

            foreach (KeyValuePair<string, InputDevice> pair in trackerDictionary)
            {
                InputDevice device = pair.Value;
                bool isTracked = false;
                device.TryGetFeatureValue(CommonUsages.isTracked, out isTracked);                
            }
        }

        /// <summary>
        /// Returns true only when the key is registered and its object still exists; Unity's
        /// object-to-bool conversion is false for destroyed objects. An unknown key gives false.
        /// </summary>
        public override bool IsTrackerTracked(string trackerKey)
        {
            if (trackerDictionary.ContainsKey(trackerKey))
            {
                bool isTracked = false;
                trackerDictionary[trackerKey].TryGetFeatureValue(CommonUsages.isTracked, out isTracked);
                if (trackerObjectDictionary[trackerKey])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the device's current pose and passes it, with the serial number as key, to the
        /// base CreateTrackerObjectModel.
        /// </summary>
        protected void CreateTrackerObject(InputDevice device)
        {
            Vector3 devicePosition = Vector3.zero;
            device.TryGetFeatureValue(CommonUsages.devicePosition, out devicePosition);
            Quaternion deviceRotation = Quaternion.identity;
            device.TryGetFeatureValue(CommonUsages.deviceRotation, out deviceRotation);

            CreateTrackerObjectModel(device.serialNumber, devicePosition, deviceRotation);
        }
    }
}
