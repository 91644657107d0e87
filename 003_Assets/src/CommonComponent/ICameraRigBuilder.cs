using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The base of the camera rig builders of each platform. The rig is spawned from the platform's prefab:
    /// [rig root] / [HeightAdjuster] / head camera and the two controllers (a built rig's root is its height adjuster).
    /// </summary>
    public abstract class ICameraRigBuilder : MonoBehaviour
    {
        public const string HeightAdjusterObjectName = "HeightAdjuster";

        protected GameObject cameraRigSpawnerObj;
        protected GameObject heightAdjusterObj;

        protected abstract string CameraRigPrefabPath { get; }

        public GameObject CameraRigObj => cameraRigSpawnerObj;

        public abstract void FindVRObjects(out GameObject mainCameraHead, out GameObject[] mainCameraEyes, out GameObject leftController, out GameObject rightController);

        /// <summary> Spawns the camera rig of this platform under this object (once). </summary>
        protected void SetCameraRigSpawnerObj()
        {
            // Returns early so that a second call never spawns a second rig.
            if (cameraRigSpawnerObj != null)
            {
                return;
            }

            // Resources.Load gives null when nothing is at the path, which leads to the fallback
            // below.
            GameObject prefab = Resources.Load<GameObject>(CameraRigPrefabPath);
            if (prefab != null)
            {
                cameraRigSpawnerObj = Instantiate(prefab, transform);
            }
            else
            {
                // The prefab only holds the rig's objects; build them when it isn't there.
                Debug.LogWarning("[ICameraRigBuilder] Camera rig prefab not found: " + CameraRigPrefabPath + ", building the rig objects.");
                // The rig root is what the height adjuster moves: the tracked head's height is its height above the root.
                cameraRigSpawnerObj = new GameObject("[CameraRig]");
                // worldPositionStays = false keeps the new objects at their local zero pose under
                // the builder.
                cameraRigSpawnerObj.transform.SetParent(transform, false);
                GameObject head = new GameObject("Camera (head)");
                head.transform.SetParent(cameraRigSpawnerObj.transform, false);
                head.AddComponent<Camera>();
                // The tag lets Camera.main find the head camera.
                head.tag = "MainCamera";
                new GameObject("Controller (left)").transform.SetParent(cameraRigSpawnerObj.transform, false);
                new GameObject("Controller (right)").transform.SetParent(cameraRigSpawnerObj.transform, false);
            }

            // Find only searches direct children of the rig root. Without an adjuster the root is
            // used, so heightAdjusterObj is never null after this.
            Transform adjusterTransform = cameraRigSpawnerObj.transform.Find(HeightAdjusterObjectName);
            heightAdjusterObj = adjusterTransform != null ? adjusterTransform.gameObject : cameraRigSpawnerObj;
        }
    }
}
