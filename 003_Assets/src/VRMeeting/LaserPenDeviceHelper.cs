using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Creates and keeps the laser pen objects of the laser pen device: the pens of the other users
    /// (placed by the device at their hands each frame) and the local user's own pair.
    /// The local pens follow their controller or tracked hand by themselves.
    /// </summary>
    [Serializable]
    public class LaserPenDeviceHelper
    {
        /// <summary>
        /// The local user's pair. It is set by SetupSelfLaserPenPair and UpdateSelfLaserPenPair,
        /// and cleared only when that same pair is destroyed.
        /// </summary>
        private LaserPenPair selfLaserPenPair;

        /// <summary>
        /// The pair starts empty; the caller fills in its pens and roots later.
        /// </summary>
        public LaserPenPair CreateLaserPenPair()
        {
            return new LaserPenPair();
        }

        /// <summary> A root object with the laser pen of another user's hand as its child. </summary>
        public GameObject CreateOtherUserLaserPenGameObject(string userId, bool isRightHand)
        {
            // The name carries the side and the user id, for example "RightLaserPen-" plus the id,
            // so the pens of several users can be told apart in the hierarchy.
            GameObject root = new GameObject((isRightHand ? "RightLaserPen-" : "LeftLaserPen-") + userId);
            GameObject penObject = new GameObject("LaserPen");
            // Passing false keeps the pen's local values, so the new pen sits at the root's
            // origin.
            penObject.transform.SetParent(root.transform, false);
            LaserPen laserPen = penObject.AddComponent<LaserPen>();
            laserPen.IsSelf = false;
            laserPen.HandId = isRightHand ? Hand.RIGHT : Hand.LEFT;
            return root;
        }

        /// <summary> Another user's pen on one side was set: it stays closed until that user opens it. </summary>
        public void PostProcessOtherLaserPenPairOneSideSet(ref LaserPenPair laserPenPair, GameObject laserPenGameObject, bool isRightHand)
        {
            // A missing pair is skipped without logging. A missing pen on the requested side is
            // logged as an error.
            if (laserPenPair == null)
            {
                return;
            }
            LaserPen laserPen = isRightHand ? laserPenPair.rightLaserPen : laserPenPair.leftLaserPen;
            if (laserPen == null)
            {
                Debug.LogError("[LaserPenDeviceHelper::PostProcessOtherLaserPenPairOneSideSet] No laser pen in " + (laserPenGameObject != null ? laserPenGameObject.name : "null"));
                return;
            }
            laserPen.IsSelf = false;
            laserPen.HandId = isRightHand ? Hand.RIGHT : Hand.LEFT;
            laserPen.CloseLaserPen(false);
        }

        /// <summary> Keeps the local pair; the device then creates the pen of targetHand. </summary>
        public void SetupSelfLaserPenPair(ref LaserPenPair laserPenPair, Hand targetHand)
        {
            if (laserPenPair == null)
            {
                // A null pair is replaced by a new one, and the ref parameter hands it back to the
                // caller.
                laserPenPair = CreateLaserPenPair();
            }
            selfLaserPenPair = laserPenPair;
            Debug.Log("[LaserPenDeviceHelper::SetupSelfLaserPenPair] Target hand: " + targetHand);
        }

        /// <summary> Turns the local pens on again after they were turned off (the objects were kept). </summary>
        public void ReEnableBothSelfLaserPen(Hand targetHand)
        {
            if (selfLaserPenPair == null)
            {
                return;
            }
            ReEnable(selfLaserPenPair.leftLaserPen);
            ReEnable(selfLaserPenPair.rightLaserPen);
        }

        public void UpdateSelfLaserPenPair(ref LaserPenPair laserPenPair, Vector3 laserPenLocalPosition)
        {
            if (laserPenPair == null)
            {
                return;
            }
            selfLaserPenPair = laserPenPair;
        }

        public void PostProcessDestroySelfLaserPenPair(ref LaserPenPair laserPenPair)
        {
            // This is a reference comparison: only the pair currently held as local is forgotten,
            // and destroying any other pair leaves it in place.
            if (selfLaserPenPair == laserPenPair)
            {
                selfLaserPenPair = null;
            }
        }

        /// <summary>
        /// Either pen may be missing; a null pen is skipped.
        /// </summary>
        private static void ReEnable(LaserPen laserPen)
        {
            if (laserPen == null)
            {
                return;
            }
            // The object is activated first, so Enable runs on an active object.
            laserPen.gameObject.SetActive(true);
            laserPen.Enable();
        }
    }
}
