/*
 * Tracks one remote player's rig, head and hands, each through its own
 * MultiplayerTransformPredictor, and mirrors them onto two GameObject hierarchies under one shared
 * scene root. One hierarchy holds the received poses and the other holds values read back from the
 * predictors. Received head and hand poses arrive in world space and are turned into poses local
 * to the received rig before they reach their predictors. On the way out, predicted local poses
 * are placed under the second rig and read back in world space, so the rig must be set before the
 * head and hands and also read before them. ClearObjects destroys both hierarchies.
 */
using UnityEngine;

namespace CommonComponent.Multiplayer
{
    public class MultiplayerAvatarPredictor : AvatarPredictor
    {
        /// <summary>
        /// Shared by all instances and created by the first constructor; nothing here destroys it,
        /// so it outlives every player's objects. If it is destroyed elsewhere, Unity's null check
        /// makes the next constructor create a new one.
        /// </summary>
        private static GameObject predictorRootObj;

        /// <summary>
        /// Objects holding the last received poses; the head and hands are children of the rig, so
        /// their local transforms give poses relative to it.
        /// </summary>
        private GameObject predictorCameraRigObj;
        private GameObject predictorHeadObj;
        private GameObject predictorLeftHandObj;
        private GameObject predictorRightHandObj;

        /// <summary>
        /// Second hierarchy holding the predictors' outputs, kept apart so reading predictions does
        /// not disturb the received objects used for conversion.
        /// </summary>
        private GameObject predictorSmoothedCameraRigObj;
        private GameObject predictorSmoothedHeadObj;
        private GameObject predictorSmoothedLeftHandObj;
        private GameObject predictorSmoothedRightHandObj;

        /// <summary>
        /// Only the rig predictor is declared here; the head and hand predictors are fields of
        /// AvatarPredictor that the constructor fills.
        /// </summary>
        private MultiplayerTransformPredictor cameraRigPredictor = null;

        public MultiplayerAvatarPredictor(string playerId)
        {
            if (predictorRootObj == null)
            {
                predictorRootObj = new GameObject("OtherPlayerAvatarPredictor");
            }

            predictorCameraRigObj = new GameObject("UserCameraRig - " + playerId);
            predictorCameraRigObj.transform.SetParent(predictorRootObj.transform);

            predictorHeadObj = new GameObject("Head - " + playerId);
            predictorHeadObj.transform.SetParent(predictorCameraRigObj.transform);

            predictorLeftHandObj = new GameObject("LeftHand - " + playerId);
            predictorLeftHandObj.transform.SetParent(predictorCameraRigObj.transform);

            predictorRightHandObj = new GameObject("RightHand - " + playerId);
            predictorRightHandObj.transform.SetParent(predictorCameraRigObj.transform);

            predictorSmoothedCameraRigObj = new GameObject("UserSmoothedCameraRig - " + playerId);
            predictorSmoothedCameraRigObj.transform.SetParent(predictorRootObj.transform);

            predictorSmoothedHeadObj = new GameObject("SmoothedHead - " + playerId);
            predictorSmoothedHeadObj.transform.SetParent(predictorSmoothedCameraRigObj.transform);

            predictorSmoothedLeftHandObj = new GameObject("SmoothedLeftHand - " + playerId);
            predictorSmoothedLeftHandObj.transform.SetParent(predictorSmoothedCameraRigObj.transform);

            predictorSmoothedRightHandObj = new GameObject("SmoothedRightHand - " + playerId);
            predictorSmoothedRightHandObj.transform.SetParent(predictorSmoothedCameraRigObj.transform);

            cameraRigPredictor = new MultiplayerTransformPredictor();

            // Only the head predictor gets a lerp speed here; the others keep what
            // MultiplayerTransformPredictor starts with.
            headPredictor = new MultiplayerTransformPredictor();
            (headPredictor as MultiplayerTransformPredictor).SetLerpSpeed(0.05f);
            leftHandPredictor = new MultiplayerTransformPredictor();
            rightHandPredictor = new MultiplayerTransformPredictor();
        }

        /// <summary>
        /// Destroying each rig also destroys its head and hand children, at the end of the frame as
        /// Object.Destroy does; the shared root stays.
        /// </summary>
        public void ClearObjects()
        {
            if (predictorCameraRigObj != null)
            {
                Object.Destroy(predictorCameraRigObj);
            }

            if (predictorSmoothedCameraRigObj != null)
            {
                Object.Destroy(predictorSmoothedCameraRigObj);
            }
        }

        public bool IsCameraRigPredictorValid()
        {
            return cameraRigPredictor.IsValid();
        }

        public bool IsHeadPredictorValid()
        {
            return headPredictor.IsValid();
        }

        public bool IsLeftHandPredictorValid()
        {
            return leftHandPredictor.IsValid();
        }

        public bool IsRightHandPredictorValid()
        {
            return rightHandPredictor.IsValid();
        }

        /// <summary>
        /// Rig values go to the predictor unchanged and also move the received rig object, so later
        /// head and hand conversions are relative to it.
        /// </summary>
        public void SetCurrentCameraRigPosition(Vector3 position)
        {
            cameraRigPredictor.SetCurrentPosition(position);
            predictorCameraRigObj.transform.position = position;
        }

        public void SetCurrentCameraRigRotation(Quaternion rotation)
        {
            cameraRigPredictor.SetCurrentRotation(rotation);
            predictorCameraRigObj.transform.rotation = rotation;
        }

        public void SetCurrentCameraRigScale(Vector3 scale)
        {
            cameraRigPredictor.SetCurrentScale(scale);
            predictorCameraRigObj.transform.localScale = scale;
        }

        /// <summary>
        /// Example: with the received rig at (10, 0, 0), unrotated and at scale 1, a head at world
        /// (10, 1.6, 0) is stored as local (0, 1.6, 0).
        /// </summary>
        public void SetCurrentHeadPosition(Vector3 worldPosition)
        {
            predictorHeadObj.transform.position = worldPosition;
            headPredictor.SetCurrentPosition(predictorHeadObj.transform.localPosition);
        }

        public void SetCurrentHeadRotation(Quaternion worldRotation)
        {
            predictorHeadObj.transform.rotation = worldRotation;
            headPredictor.SetCurrentRotation(predictorHeadObj.transform.localRotation);
        }

        /// <summary>
        /// Scale is not converted: it is stored as given and applied as local scale.
        /// </summary>
        public void SetCurrentHeadScale(Vector3 scale)
        {
            predictorHeadObj.transform.localScale = scale;
            headPredictor.SetCurrentScale(scale);
        }

        public void SetCurrentLeftHandPosition(Vector3 worldPosition)
        {
            predictorLeftHandObj.transform.position = worldPosition;
            leftHandPredictor.SetCurrentPosition(predictorLeftHandObj.transform.localPosition);
        }

        public void SetCurrentLeftHandRotation(Quaternion worldRotation)
        {
            predictorLeftHandObj.transform.rotation = worldRotation;
            leftHandPredictor.SetCurrentRotation(predictorLeftHandObj.transform.localRotation);
        }

        public void SetCurrentLeftHandScale(Vector3 scale)
        {
            predictorLeftHandObj.transform.localScale = scale;
            leftHandPredictor.SetCurrentScale(scale);
        }

        public void SetCurrentRightHandPosition(Vector3 worldPosition)
        {
            predictorRightHandObj.transform.position = worldPosition;
            rightHandPredictor.SetCurrentPosition(predictorRightHandObj.transform.localPosition);
        }

        public void SetCurrentRightHandRotation(Quaternion worldRotation)
        {
            predictorRightHandObj.transform.rotation = worldRotation;
            rightHandPredictor.SetCurrentRotation(predictorRightHandObj.transform.localRotation);
        }

        public void SetCurrentRightHandScale(Vector3 scale)
        {
            predictorRightHandObj.transform.localScale = scale;
            rightHandPredictor.SetCurrentScale(scale);
        }

        public long GetCameraRigPredictorTimestamp()
        {
            return cameraRigPredictor.GetTimestamp();
        }

        public long GetHeadPredictorTimestamp()
        {
            return headPredictor.GetTimestamp();
        }

        public long GetLeftHandPredictorTimestamp()
        {
            return leftHandPredictor.GetTimestamp();
        }

        public long GetRightHandPredictorTimestamp()
        {
            return rightHandPredictor.GetTimestamp();
        }

        /// <summary>
        /// Moves the smoothed rig object to the predictor's value as a side effect, which the head
        /// and hand getters rely on; call the rig getters first.
        /// </summary>
        public Vector3 GetCameraRigSmoothedPosition()
        {
            Vector3 result = cameraRigPredictor.GetCurrentPosition();
            predictorSmoothedCameraRigObj.transform.position = result;
            return result;
        }

        public Quaternion GetCameraRigSmoothedRotation()
        {
            Quaternion result = cameraRigPredictor.GetCurrentRotation();
            predictorSmoothedCameraRigObj.transform.rotation = result;
            return result;
        }

        public Vector3 GetCameraRigSmoothedScale()
        {
            Vector3 result = cameraRigPredictor.GetCurrentScale();
            predictorSmoothedCameraRigObj.transform.localScale = result;
            return result;
        }

        /// <summary>
        /// Converts back through the smoothed rig. Continuing the example, local (0, 1.6, 0) under
        /// a smoothed rig at (9.8, 0, 0) returns (9.8, 1.6, 0).
        /// </summary>
        public Vector3 GetHeadSmoothedPosition()
        {
            Vector3 result = headPredictor.GetCurrentPosition();
            predictorSmoothedHeadObj.transform.localPosition = result;
            return predictorSmoothedHeadObj.transform.position;
        }

        public Quaternion GetHeadSmoothedRotation()
        {
            Quaternion result = headPredictor.GetCurrentRotation();
            predictorSmoothedHeadObj.transform.localRotation = result;
            return predictorSmoothedHeadObj.transform.rotation;
        }

        public Vector3 GetHeadSmoothedScale()
        {
            Vector3 result = headPredictor.GetCurrentScale();
            predictorSmoothedHeadObj.transform.localScale = result;
            return predictorSmoothedHeadObj.transform.localScale;
        }

        public Vector3 GetLeftHandSmoothedPosition()
        {
            Vector3 result = leftHandPredictor.GetCurrentPosition();
            predictorSmoothedLeftHandObj.transform.localPosition = result;
            return predictorSmoothedLeftHandObj.transform.position;
        }

        public Quaternion GetLeftHandSmoothedRotation()
        {
            Quaternion result = leftHandPredictor.GetCurrentRotation();
            predictorSmoothedLeftHandObj.transform.localRotation = result;
            return predictorSmoothedLeftHandObj.transform.rotation;
        }

        public Vector3 GetLeftHandSmoothedScale()
        {
            Vector3 result = leftHandPredictor.GetCurrentScale();
            predictorSmoothedLeftHandObj.transform.localScale = result;
            return predictorSmoothedLeftHandObj.transform.localScale;
        }

        public Vector3 GetRightHandSmoothedPosition()
        {
            Vector3 result = rightHandPredictor.GetCurrentPosition();
            predictorSmoothedRightHandObj.transform.localPosition = result;
            return predictorSmoothedRightHandObj.transform.position;
        }

        public Quaternion GetRightHandSmoothedRotation()
        {
            Quaternion result = rightHandPredictor.GetCurrentRotation();
            predictorSmoothedRightHandObj.transform.localRotation = result;
            return predictorSmoothedRightHandObj.transform.rotation;
        }

        public Vector3 GetRightHandSmoothedScale()
        {
            Vector3 result = rightHandPredictor.GetCurrentScale();
            predictorSmoothedRightHandObj.transform.localScale = result;
            return predictorSmoothedRightHandObj.transform.localScale;
        }

        /// <summary>
        /// Returned directly, without passing through any scene object.
        /// </summary>
        public Vector3 GetCameraRigSourcePosition()
        {
            return cameraRigPredictor.GetCurrentSourcePosition();
        }

        /// <summary>
        /// Writes into the received head object, overwriting the pose last set by
        /// SetCurrentHeadPosition, and converts through the received rig object.
        /// </summary>
        public Vector3 GetHeadSourcePosition()
        {
            Vector3 result = headPredictor.GetCurrentSourcePosition();
            predictorHeadObj.transform.localPosition = result;
            return predictorHeadObj.transform.position;
        }

        public Quaternion GetHeadSourceRotation()
        {
            Quaternion result = headPredictor.GetCurrentSourceRotation();
            predictorHeadObj.transform.localRotation = result;
            return predictorHeadObj.transform.rotation;
        }
    }
}
