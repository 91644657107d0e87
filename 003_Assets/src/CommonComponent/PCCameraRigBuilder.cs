/*
 * Finds the head, eye and controller objects of the PC camera rig, and supplies the prefab path
 * the base builder spawns from. FindVRObjects lets the base class spawn the rig on demand, then
 * finds fixed child names under the inherited heightAdjusterObj.
 */
using UnityEngine;

namespace CommonComponent
{
	public class PCCameraRigBuilder : ICameraRigBuilder
	{
		readonly string PCCameraRigPrefabPath = $"VRSystem/CameraRigs/[PCCameraRig]";
		readonly string CameraHeadObjectName = "Camera (head)";
		readonly string LeftControllerObjectName = "Controller (left)";
		readonly string RightControllerObjectName = "Controller (right)";

		protected override string CameraRigPrefabPath => PCCameraRigPrefabPath;

		public override void FindVRObjects(out GameObject mainCameraHead, out GameObject[] mainCameraEyes, out GameObject leftController, out GameObject rightController)
		{
			if (cameraRigSpawnerObj == null)
				SetCameraRigSpawnerObj();
			// All out parameters need a value before return, so the failure path nulls each one
			// for the caller to check.
			if (cameraRigSpawnerObj == null)
			{
				Debug.LogError("[PCCameraRigBuilder] Camera rig is null, can't get VR objects.");
				mainCameraHead = null;
				mainCameraEyes = null;
				leftController = null;
				rightController = null;
				return;
			}
			
			// Transform.Find searches only under heightAdjusterObj. A missing child gives null,
			// and reading .gameObject on it throws.
			mainCameraHead = heightAdjusterObj.transform.Find(CameraHeadObjectName).gameObject;
			mainCameraEyes = new GameObject[] { GameObject.Find(CameraHeadObjectName) };
			leftController = heightAdjusterObj.transform.Find(LeftControllerObjectName).gameObject;
			rightController = heightAdjusterObj.transform.Find(RightControllerObjectName).gameObject;
		}
	} // class PCCameraRigBuilder 
}  // namespace CommonComponent
