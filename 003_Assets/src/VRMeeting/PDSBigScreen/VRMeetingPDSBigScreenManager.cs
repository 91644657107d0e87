/*
 * Scene singleton that answers big screen queries by forwarding them to the device that registered
 * last through RegisterBigScreenDeviceEvent. When no device has registered, the queries return 0,
 * null or false. IsTransformMatchAnyBigScreen checks a pose against every slot transform first,
 * and then against each slot controller's whiteboard pivot.
 */
using UnityEngine;
using VRMeeting.Events.PDSBigScreen;
using VRMeeting.PDS.UI;
using CommonComponent;

namespace VRMeeting.PDSBigScreen
{
    public class VRMeetingPDSBigScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Cached instance, set by the first access to instance.
        /// </summary>
        private static VRMeetingPDSBigScreenManager bigScreenManager;

        //current map has the main big screen, but can also have several subsidiary screens too.
        private PDSBigScreenDevice currentActiveBigScreenDevice;

        /// <summary>
        /// Found lazily with FindObjectOfType. Unity's null check also catches a destroyed cached
        /// object, so access searches again in that case. Returns null and logs an error when no
        /// manager exists.
        /// </summary>
        public static VRMeetingPDSBigScreenManager instance
        {
            get
            {
                if (!bigScreenManager)
                {
                    bigScreenManager = FindObjectOfType(typeof(VRMeetingPDSBigScreenManager)) as VRMeetingPDSBigScreenManager;

                    if (!bigScreenManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingPDSBigScreenManager script on a GameObject in your scene.");
                    }
                }

                return bigScreenManager;
            }
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<RegisterBigScreenDeviceEvent>(OnRegisterBigScreenDevice);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<RegisterBigScreenDeviceEvent>(OnRegisterBigScreenDevice);
        }

        /// <summary>
        /// Each registration replaces the previous one, so only the most recently registered device
        /// is queried.
        /// </summary>
        void OnRegisterBigScreenDevice(RegisterBigScreenDeviceEvent theEvent)
        {
            currentActiveBigScreenDevice = theEvent.activeBigScreenDevice;
        }

        public int GetBigScreenNumber()
        {
            if (null == currentActiveBigScreenDevice)
            {
                return 0;
            }

            return currentActiveBigScreenDevice.GetBigScreenNumber();
        }

        public GameObject GetBigScreenObject(int screenIndex)
        {
            if (null == currentActiveBigScreenDevice)
            {
                return null;
            }

            return currentActiveBigScreenDevice.GetBigScreenObject(screenIndex);
        }

        /// <summary>
        /// Returns false for a missing slot. A slot object that exists must carry a
        /// PDSBigScreenController for the sharing check.
        /// </summary>
        public bool IsBigScreenSharing(int screenIndex)
        {
            var tempObj = GetBigScreenObject(screenIndex);

            if (tempObj == null)
            {
                return false;
            }

            var screenController = tempObj.GetComponent<PDSBigScreenController>();

            return screenController.IsBigScreenSharing();
        }

        //Get the transform of one Big Screen slot.
        public Transform GetBigScreenSlotTransform(int screenIndex)
        {
            if (null == currentActiveBigScreenDevice)
            {
                return null;
            }

            return currentActiveBigScreenDevice.GetBigScreenTransform(screenIndex);
        }

        /// <summary>
        /// Each of position, Euler rotation and lossy scale must differ by a magnitude under 0.1.
        /// For example, a position 0.05 away passes and one 0.2 away fails. This is stricter than
        /// the device's own squared-magnitude check. Returns true on the first match.
        /// </summary>
        public bool IsTransformMatchAnyBigScreen(Vector3 inPos, Vector3 inRot, Vector3 inScale)
        {
            if (null == currentActiveBigScreenDevice)
            {
                return false;
            }

            int tempTotalNumOfScreen = currentActiveBigScreenDevice.GetBigScreenNumber();

            // Slots are visited by index from 0 to count-1, matching how the device loop bounds
            // its indexes.
            for (int i = 0; i < tempTotalNumOfScreen; i++)
            {
                var tempBigScreenTrans = currentActiveBigScreenDevice.GetBigScreenTransform(i);

                if (null != tempBigScreenTrans)
                {
                    if (Vector3.Magnitude(tempBigScreenTrans.position - inPos) < 0.1f)
                    {
                        if (Vector3.Magnitude(tempBigScreenTrans.rotation.eulerAngles - inRot) < 0.1f)
                        {
                            if (Vector3.Magnitude(tempBigScreenTrans.lossyScale - inScale) < 0.1f)
                            {
                                Debug.Log("[VRMeetingPDSBigScreenManager][IsTransformMatchAnyBigScreen] match with : " + i);

                                return true;
                            }
                        }
                    }
                }
            }

            // Second pass, run only when no slot transform matched: tests each slot controller's
            // whiteboard pivot against the same three tolerances.
            for (int i = 0; i < tempTotalNumOfScreen; i++)
            {
                var tempBigScreenObj = currentActiveBigScreenDevice.GetBigScreenObject(i);

                if (null != tempBigScreenObj)
                {
                    var tempBigScreenController = tempBigScreenObj.GetComponent<PDSBigScreenController>();

                    if (null != tempBigScreenController)
                    {
                        // Slots whose controller has no whiteboard pivot are skipped.
                        if (null != tempBigScreenController.GetPivotForWhiteboard())
                        {
                            var tempTrans = tempBigScreenController.GetPivotForWhiteboard();

                            if (Vector3.Magnitude(tempTrans.position - inPos) < 0.1f)
                            {
                                if (Vector3.Magnitude(tempTrans.rotation.eulerAngles - inRot) < 0.1f)
                                {
                                    if (Vector3.Magnitude(tempTrans.lossyScale - inScale) < 0.1f)
                                    {
                                        Debug.Log("[VRMeetingPDSBigScreenManager][IsTransformMatchAnyBigScreen] match with : " + i);

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
