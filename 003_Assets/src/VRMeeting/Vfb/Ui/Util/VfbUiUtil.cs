/*
 * Computes where a panel should appear and how it should be rotated, writing the result through
 * the ref arguments.
 */
using CommonComponent;
using System;
using UnityEngine;

namespace VRMeeting.Vfb.Ui.Util
{
	public static class VfbUiUtil
    {
        public static void GetPortalPositionAndRotationForPanel(Transform trans, ref Vector3 v3Pos, ref Vector3 v3Rot)
        {
            if(VRSystem.instance.IsNonVRMode)
            {
                // Non-VR: the panel is placed 1.5 m above the camera rig's height and 1.5 m ahead
                // of the camera along the ground. A rig at y 0 with the camera at (2, 1.7, 0)
                // facing +z gives (2, 1.5, 1.5).
                float fCamYPos = VRSystem.instance.CameraRigRoot.transform.position.y; 
                Transform viewTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                Vector3 dir = viewTransform.forward;
                // Flattening keeps the panel level when the view is tilted. Looking straight up or
                // down leaves a zero vector, so the panel then sits directly above the camera.
                dir.y = 0;
                dir.Normalize();
                Vector3 viewPos = viewTransform.position;
                Vector3 viewRot = viewTransform.rotation.eulerAngles;
                v3Pos = new Vector3(viewPos.x, fCamYPos, viewPos.z) + new Vector3(0f, 1.5f, 0f) + dir * 1.5f;

                // Only the yaw is kept, so the panel stands upright and faces the same way as the
                // view.
                v3Rot = new Vector3(0f, viewRot.y, 0f);
            }
            else
            {
                // VR: 0.6 m in front of the given transform, with its full rotation.
                v3Pos = trans.position + trans.forward * 0.6f;
                v3Rot = trans.rotation.eulerAngles;
            }            
        }       
    }
}
