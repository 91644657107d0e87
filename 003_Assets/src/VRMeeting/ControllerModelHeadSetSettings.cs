using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary> Where the controller model sits on the controller object, per headset and controller type. </summary>
    [CreateAssetMenu(fileName = "ControllerModelHeadSetSettings", menuName = "VRMeeting/ControllerModelHeadSetSettings")]
    public class ControllerModelHeadSetSettings : ScriptableObject
    {
        [Serializable]
        public class ControllerModelRenderTypeSettings
        {
            public VRControllerRenderModelType renderModelType;
            public Vector3 controllerModelLocalPosition = Vector3.zero;
            public Quaternion controllerModelLocalRotation = Quaternion.identity;
        }

        [Serializable]
        public class HeadSetSettings
        {
            public VRHeadSetDevice headSetDevice;
            public List<ControllerModelRenderTypeSettings> renderTypeSettings = new List<ControllerModelRenderTypeSettings>();
        }

        public List<HeadSetSettings> headSetSettings = new List<HeadSetSettings>();

        /// <summary>
        /// Returns the first matching render-type entry, in list order, from any entry for the
        /// headset. A headset listed twice is searched in both entries. Null entries are skipped,
        /// and null means no match, so callers must handle it.
        /// </summary>
        public ControllerModelRenderTypeSettings GetControllerModelHeadSetControllerRenderTypeSettings(VRHeadSetDevice headSetDevice, VRControllerRenderModelType renderModelType)
        {
            foreach (HeadSetSettings settings in headSetSettings)
            {
                if (settings == null || settings.headSetDevice != headSetDevice)
                {
                    continue;
                }
                foreach (ControllerModelRenderTypeSettings renderTypeSettings in settings.renderTypeSettings)
                {
                    if (renderTypeSettings != null && renderTypeSettings.renderModelType == renderModelType)
                    {
                        return renderTypeSettings;
                    }
                }
            }
            return null;
        }
    }
}
