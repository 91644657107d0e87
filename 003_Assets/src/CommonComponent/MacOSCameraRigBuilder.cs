/*
 * Finds the head, eye and controller objects of the macOS camera rig, and supplies the prefab path
 * the base builder spawns from. FindVRObjects has the base class spawn the rig on demand, then
 * looks up fixed child names under the inherited heightAdjusterObj.
 */
using UnityEngine;

namespace CommonComponent
{
	public class MacOSCameraRigBuilder : ICameraRigBuilder
	{
		readonly string MacOSCameraRigPrefabPath = $"VRSystem/CameraRigs/[MacOSCameraRig]";
		readonly string CameraHeadObjectName = "Camera (head)";
		readonly string LeftControllerObjectName = "Controller (left)";
		readonly string RightControllerObjectName = "Controller (right)";

		protected override string CameraRigPrefabPath => MacOSCameraRigPrefabPath;

		public override void FindVRObjects(out GameObject mainCameraHead, out GameObject[] mainCameraEyes, out GameObject leftController, out GameObject rightController)
		{
			if (cameraRigSpawnerObj == null)
				SetCameraRigSpawnerObj();
			// Every out parameter must be set before returning, so the failure path nulls all four
			// for the caller to check.
			if (cameraRigSpawnerObj == null)
			{
				Debug.LogError("[MacOSCameraRigBuilder] Camera rig is null, can't get VR objects.");
				mainCameraHead = null;
				mainCameraEyes = null;
				leftController = null;
				rightController = null;
				return;
			}
			
			// Transform.Find looks only under heightAdjusterObj, so the prefab must hold these
			// names there. A missing child gives null, and reading .gameObject on it throws.
			mainCameraHead = heightAdjusterObj.transform.Find(CameraHeadObjectName).gameObject;
			mainCameraEyes = new GameObject[] { GameObject.Find(CameraHeadObjectName) };
			leftController = heightAdjusterObj.transform.Find(LeftControllerObjectName).gameObject;
			rightController = heightAdjusterObj.transform.Find(RightControllerObjectName).gameObject;
		}
	} // class MacOSCameraRigBuilder
}  // namespace CommonComponent
