/*
 * When the camera rig is built and the head is within 10 units of this object, waits one frame,
 * then turns and shifts the rig so that the head faces this object's forward direction and stands
 * over its position.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;

public class UserPosAnchorDevice : MonoBehaviour
{
    private static readonly float MaxMoveDist = 10.0f;

    void Awake()
    {
        EventBus.StartListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuilt);
    }

    private void OnDestroy()
    {
        EventBus.StopListeningEvent<CameraRigBuiltEvent>(OnCameraRigBuilt);
    }

    private void OnCameraRigBuilt(CameraRigBuiltEvent eventArg)
    {
        if (Vector3.Distance(VRSystem.instance.HmdManager.CameraHeadObj.transform.position, this.transform.position) > MaxMoveDist)
        {
            return;
        }

        StartCoroutine(this.MoveCameraRigCoroutine());
    }

    private IEnumerator MoveCameraRigCoroutine()
    {
        yield return null;

        Vector3 cameraHeadForwardCopy = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
        cameraHeadForwardCopy.y = 0.0f;

        // The head's forward is flattened and the rotation from it to the anchor's facing is
        // applied to the rig. Zeroing y in the offset below keeps the rig's height unchanged.
        VRSystem.instance.CameraRigRoot.transform.rotation *= Quaternion.LookRotation(this.transform.forward, this.transform.up) * Quaternion.Inverse(Quaternion.LookRotation(cameraHeadForwardCopy, Vector3.up));

        Vector3 offsetToAnchor = this.transform.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
        offsetToAnchor.y = 0.0f;

        VRSystem.instance.CameraRigRoot.transform.position += offsetToAnchor;
    }
}
