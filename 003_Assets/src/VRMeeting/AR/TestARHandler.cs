/*
 * Implements BaseARHandler with no headset behind it. The pass-through overrides only log at error
 * level and report success. Generating the room builds meshes from the handler's own ScenePlane
 * fields under the given root, and GetRoomObjects hands out allScenePlanes.
 */
using UnityEngine;
using VRMeeting.AR.ScenePerception;

namespace VRMeeting.AR
{
    public class TestARHandler : BaseARHandler
    {
        private ScenePlane planeDesk1;
        private ScenePlane planeWall1;
        private ScenePlane planeWall2;
        private ScenePlane planeWall3;
        private ScenePlane planeWall4;
        private ScenePlane planeWall5;
        private ScenePlane planeWall6;
        private ScenePlane planeCeiling;
        private ScenePlane planeFloor;
        private ScenePlane planeCouch;
        private ScenePlane planeObject;
        private ScenePlane[] allScenePlanes; 

        private void Awake()
        {
        }

        /// <summary>
        /// Returns success, so callers see no failure even though nothing is switched.
        /// </summary>
        protected override ARResult EnableHmdPassThrough()
        {
            Debug.LogError("[TestARHandler::EnableHmdPassThrough] No function working.");
            return ARResult.Succeed;
        }

        protected override ARResult DisableHmdPassThrough()
        {
            Debug.LogError("[TestARHandler::DisableHmdPassThrough] No function working.");
            return ARResult.Succeed;
        }

        /// <summary>
        /// Builds the test planes under arRoomRootTransform and always reports success.
        /// </summary>
        protected override ARResult GenerateHmd3DObject(
            Transform arRoomRootTransform,
            Material wallMat,
            Material windowMat,
            Material doorMat,
            Material tableMat,
            Material chairMat,
            Material ceilingMat,
            Material floorMat,
            Material unknownMat)
        {
            Debug.LogError("[TestARHandler::GenerateHmd3DObject]");
            CreateTestScenePlane(arRoomRootTransform, wallMat, windowMat, doorMat, tableMat, ceilingMat, floorMat, unknownMat);
            return ARResult.Succeed;
        }

        /// <summary>
        /// Returns the stored array itself, so callers receive the same array object.
        /// </summary>
        public override ScenePlane[] GetRoomObjects()
        {
            return allScenePlanes;
        }

        /// <summary>
        /// Builds eleven planes, each with the material for its kind; the couch and the generic
        /// object both use the unknown material. Every call passes true for all three flags, while
        /// the shared-room path passes true, false, false.
        /// </summary>
        private void CreateTestScenePlane(
            Transform arRoomRootTransform, 
            Material wallMat, 
            Material windowMat, 
            Material doorMat, 
            Material tableMat, 
            Material ceilingMat, 
            Material floorMat, 
            Material unknownMat)
        {
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeDesk1, tableMat, true, true, true);

            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeWall1, wallMat, true, true, true);
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeWall2, wallMat, true, true, true);
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeWall3, wallMat, true, true, true);
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeWall4, wallMat, true, true, true);
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeWall5, wallMat, true, true, true);
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeWall6, wallMat, true, true, true);

            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeCeiling, ceilingMat, true, true, true);

            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeFloor, floorMat, true, true, true);

            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeObject, unknownMat, true, true, true);
            ScenePlaneCreatorUtil.GenerateScenePlaneMesh(arRoomRootTransform, planeCouch, unknownMat, true, true, true);
        }


    }
}
